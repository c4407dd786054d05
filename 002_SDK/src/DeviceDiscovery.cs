/*
 * Discovers devices on the local IPv4 subnets in two stages. GetAllPingableDevices walks each
 * interface that is up, enumerates every small enough subnet and probes its hosts by ICMP ping or
 * a TCP probe thread, or in UDP mode simply lists them; the Addresses list of a shared PingSession
 * is what it returns. DiscoverDevices sends one UDP datagram to each of those addresses and keeps
 * only responses whose Signature matches a pooled string. Both stages track outstanding work in a
 * PendingCount changed under a SyncRoot lock and poll it every 100 ms until it reaches zero.
 */
using BrisaVo.SDK.Configs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;

internal static partial class DeviceDiscovery
{
  /// <summary>
  /// Returns the addresses gathered across all qualifying interfaces. devicesSearched adds up the
  /// host count of each scanned subnet, once per subnet regardless of retries.
  /// </summary>
  private static List<IPAddress> GetAllPingableDevices(
    PingReplyHandler handler,
    out int devicesSearched,
    PingType pingType,
    int maxHosts,
    int pingTimeToLive,
    int timeout,
    int retries)
  {
    PingSession session = new PingSession();
    session.Handler = handler;
    session.Timeout = timeout;
    session.PendingCount = 0;
    devicesSearched = 0;
    session.Options = new PingOptions(pingTimeToLive, true);
    session.Payload = Encoding.ASCII.GetBytes(StringPool.GetString(-854585151));
    List<Ping> pingList = new List<Ping>();
    session.Addresses = new List<IPAddress>();
    session.SyncRoot = new object();
    PingCompletedEventHandler completedHandler = new PingCompletedEventHandler(session.OnPingCompleted);
    foreach (NetworkInterface allNetworkInterface in NetworkInterface.GetAllNetworkInterfaces())
    {
      if (allNetworkInterface.OperationalStatus == OperationalStatus.Up)
      {
        IPInterfaceProperties ipProperties = allNetworkInterface.GetIPProperties();
        foreach (UnicastIPAddressInformation unicastAddress in ipProperties.UnicastAddresses)
        {
          if (unicastAddress.Address.AddressFamily == AddressFamily.InterNetwork && unicastAddress.IPv4Mask != null)
          {
            byte[] addressBytes1 = unicastAddress.IPv4Mask.GetAddressBytes();
            uint num1 = 0;
            for (int index = 0; index < addressBytes1.Length; ++index)
              num1 |= (uint) addressBytes1[index] << (addressBytes1.Length - index - 1) * 8;
            int num2 = ~(int) num1 - 1;
            // Subnets with more hosts than maxHosts are skipped entirely rather than partly
            // scanned.
            if (num2 <= maxHosts)
            {
              devicesSearched += num2;
              byte[] numArray1 = new byte[addressBytes1.Length];
              byte[] numArray2 = new byte[addressBytes1.Length];
              byte[] addressBytes2 = unicastAddress.Address.GetAddressBytes();
              for (int index = 0; index < addressBytes1.Length; ++index)
              {
                numArray1[index] = (byte) ((uint) addressBytes2[index] & (uint) addressBytes1[index]);
                numArray2[index] = (byte) ((uint) addressBytes2[index] | ~(uint) addressBytes1[index]);
              }
              for (int index = 0; index < retries; ++index)
              {
                // This extra count keeps PendingCount above zero while probes are still being
                // launched, so the wait below cannot end before every probe of this pass has been
                // counted.
                lock (session.SyncRoot)
                  ++session.PendingCount;
                int num3 = numArray1[0];
                while (num3 <= numArray2[0])
                {
                  int num4 = numArray1[1];
                  while (num4 <= numArray2[1])
                  {
                    int num5 = numArray1[2];
                    while (num5 <= numArray2[2])
                    {
                      int num6 = numArray1[3];
                      // Strict less-than stops the last octet one short of the broadcast value, so
                      // a /24 scan covers .0 through .254.
                      while (num6 < numArray2[3])
                      {
                        ProbeTarget target = new ProbeTarget();
                        target.Session = session;
                        target.Address = new IPAddress(new byte[4]
                        {
                          (byte) num3,
                          (byte) num4,
                          (byte) num5,
                          (byte) num6
                        });
                        // The interface's own address and any address already in the result list
                        // are skipped. In UDP mode this check alone keeps the list free of
                        // duplicates.
                        if (!target.Address.Equals(unicastAddress.Address) && !target.Session.Addresses.Contains(target.Address))
                        {
                          switch (pingType)
                          {
                            case PingType.ICMP:
                              Ping ping = new Ping();
                              ping.PingCompleted += completedHandler;
                              pingList.Add(ping);
                              lock (target.Session.SyncRoot)
                                ++target.Session.PendingCount;
                              // The send is asynchronous. The ping stays in pingList so its
                              // handler can be detached and the ping disposed once the count
                              // reaches zero.
                              ping.SendAsync(target.Address, target.Session.Timeout, target.Session.Payload, (object) target.Session.Options);
                              break;
                            case PingType.TCP:
                              Thread thread = new Thread(new ThreadStart(target.Probe));
                              thread.Name = "Ping socket at " + target.Address.ToString() + " on port 80";
                              lock (target.Session.SyncRoot)
                                ++target.Session.PendingCount;
                              thread.Start();
                              break;
                            case PingType.UDP:
                              // UDP mode sends nothing: every host address in the range goes
                              // straight into the result list.
                              target.Session.Addresses.Add(target.Address);
                              break;
                          }
                        }
                        ++num6;
                      }
                      ++num5;
                    }
                    ++num4;
                  }
                  ++num3;
                }
                // Releases the launch guard, then polls every 100 ms until the count reaches zero
                // before starting the next pass.
                lock (session.SyncRoot)
                  --session.PendingCount;
                while (session.PendingCount > 0)
                  Thread.Sleep(100);
              }
            }
          }
        }
      }
    }
    while (session.PendingCount > 0)
      Thread.Sleep(100);
    for (int index = pingList.Count - 1; index >= 0; --index)
    {
      pingList[index].PingCompleted -= completedHandler;
      pingList[index].Dispose();
    }
    pingList.Clear();
    return session.Addresses;
  }

  /// <summary>
  /// Probes subnets of up to 510 hosts over TCP, then sends the mode's payload to each found
  /// address. It returns the collected responses whose Signature equals a pooled string.
  /// </summary>
  internal static List<DeviceHeader> DiscoverDevices(
    PingConnectionType type,
    int pingTimeToLive,
    int timeout,
    int port,
    int retries)
  {
    BroadcastState state = new BroadcastState();
    state.Port = port;
    state.Mode = type;
    int devicesSearched;
    // The reply handler delegate is created once, cached in a static field and reused on later
    // calls.
    state.Targets = DeviceDiscovery.GetAllPingableDevices(SingletonHolder.PingHandlerCache ?? (SingletonHolder.PingHandlerCache = new PingReplyHandler(SingletonHolder.Instance.AcceptReply)), out devicesSearched, PingType.TCP, 510, pingTimeToLive, timeout, retries);
    state.Responses = new List<DeviceHeader>();
    state.Sockets = new List<Socket>();
    state.SyncRoot = new object();
    state.PendingCount = 0;
    state.Payload = (byte[]) null;
    // Only Prefixed and Root set a payload. Prefixed wraps a pooled string with
    // ModeStringCodec.WithPrefix, and Root sends ModeStringCodec's root label.
    switch (state.Mode)
    {
      case PingConnectionType.Prefixed:
        state.Payload = Encoding.ASCII.GetBytes(ModeStringCodec.WithPrefix(StringPool.GetString(-854585151)));
        break;
      case PingConnectionType.Root:
        state.Payload = Encoding.ASCII.GetBytes(ModeStringCodec.GetRootLabel());
        break;
    }
    AsyncCallback callback = new AsyncCallback(state.OnSendCompleted);
    for (int attempt = 0; attempt < retries; ++attempt)
    {
      // This is the same launch guard as in the ping stage: the count stays above zero until every
      // datagram of this attempt has been started.
      lock (state.SyncRoot)
        ++state.PendingCount;
      SendState send = new SendState();
      send.Context = state;
      for (send.Index = 0; send.Index < send.Context.Targets.Count; ++send.Index)
      {
        // A target is skipped once any collected response satisfies IsFromTarget for the current
        // index, so later attempts resend only to targets without such a response.
        if (send.Context.Responses.Count(new Func<DeviceHeader, bool>(send.IsFromTarget)) > 0)
          continue;
        Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        lock (send.Context.SyncRoot)
          ++send.Context.PendingCount;
        send.Context.Sockets.Add(socket);
        // Each datagram goes asynchronously to SdkConfig.Udp.StreamControlPort on the target
        // address, completing through OnSendCompleted with the socket as state.
        socket.BeginSendTo(send.Context.Payload, 0, send.Context.Payload.Length, SocketFlags.None, (EndPoint) new IPEndPoint(send.Context.Targets[send.Index], SdkConfig.Udp.StreamControlPort), callback, (object) socket);
      }
      lock (state.SyncRoot)
        --state.PendingCount;
      while (state.PendingCount > 0)
        Thread.Sleep(100);
    }
    state.Sockets.Clear();
    // Walking backwards lets RemoveAt drop non-matching responses without skipping the entry that
    // follows.
    for (int index = state.Responses.Count - 1; index >= 0; --index)
    {
      if (state.Responses[index].Signature != StringPool.GetString(-854585161))
        state.Responses.RemoveAt(index);
    }
    return state.Responses;
  }

  [Serializable]
  private sealed partial class SingletonHolder
  {
    public static PingReplyHandler PingHandlerCache;
    public static readonly SingletonHolder Instance = new SingletonHolder();
  }

  private sealed partial class PingSession
  {
    public PingReplyHandler Handler;
    public List<IPAddress> Addresses;
    public object SyncRoot;
    public int PendingCount;
    public int Timeout;
    public byte[] Payload;
    public PingOptions Options;
  }

  private sealed partial class ProbeTarget
  {
    public IPAddress Address;
    public PingSession Session;
  }

  private sealed partial class SendState
  {
    public int Index;
    public BroadcastState Context;
  }

  private sealed partial class BroadcastState
  {
    public byte[] Payload;
    public int Port;
    public PingConnectionType Mode;
    public List<Socket> Sockets;
    public object SyncRoot;
    public List<DeviceHeader> Responses;
    public List<IPAddress> Targets;
    public int PendingCount;
  }

  private delegate bool PingReplyHandler(PingReply reply);
}
