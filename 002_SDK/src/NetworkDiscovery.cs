/*
 * Queries UDP endpoints for device headers and checks that each responder shares a subnet with a
 * local IPv4 address. DiscoverDevices sends the same ASCII request to each endpoint in turn over
 * one client and waits for a reply within the configured receive timeout. An endpoint that does
 * not answer, answers with a default header or lies outside every local subnet throws
 * DeviceErrorException, which ends discovery for the whole list.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Exceptions;

internal static class NetworkDiscovery
{

    /// <summary>
    /// Returns the first IPv4 address on an interface that is up whose bytes match the remote
    /// address under that address's mask: with a mask byte of 255 the bytes must be equal, with 0
    /// any pair matches. A non-IPv4 remote address or no match gives null.
    /// </summary>
    private static IPAddress FindLocalAddressInSubnet(IPAddress remoteAddress)
    {
        bool notIPv4 = !(remoteAddress.AddressFamily == AddressFamily.InterNetwork);
        if (notIPv4)
        {
            return null;
        }

        byte[] remoteBytes = remoteAddress.GetAddressBytes();
        foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
        {
            bool down = !(networkInterface.OperationalStatus == OperationalStatus.Up);
            if (down)
            {
                continue;
            }

            IPInterfaceProperties properties = networkInterface.GetIPProperties();
            foreach (UnicastIPAddressInformation unicast in properties.UnicastAddresses)
            {
                bool usable = unicast.Address.AddressFamily == AddressFamily.InterNetwork && unicast.Address != null && unicast.IPv4Mask != null;
                if (usable)
                {

                    byte[] localBytes = unicast.Address.GetAddressBytes();

                    byte[] maskBytes = unicast.IPv4Mask.GetAddressBytes();

                    bool sameSubnet = true;
                    for (int index = 0; index < localBytes.Length; index++)
                    {
                        bool differs = !((remoteBytes[index] & maskBytes[index]) == (localBytes[index] & maskBytes[index]));
                        if (differs)
                        {
                            sameSubnet = false;
                            break;
                        }
                    }

                    if (sameSubnet)
                    {
                        return unicast.Address;
                    }
                }
            }
        }

        return null;
    }

    public static List<DeviceHeader> DiscoverDevices(List<IPEndPoint> endPoints)
    {

        using (UdpClient client = new UdpClient())
        {

            client.Client.ReceiveTimeout = SdkConfig.Udp.ConnectionTimeout;

            byte[] request = Encoding.ASCII.GetBytes(ModeStringCodec.GetRootLabel());

            List<DeviceHeader> devices = new List<DeviceHeader>();
            foreach (IPEndPoint endPoint in endPoints)
            {
                // Built before each attempt so that a failed send, a default header and socket
                // errors such as a receive timeout all report this endpoint.
                DeviceErrorException notResponding = new DeviceErrorException(new UserMessage(string.Format(StringPool.GetString(-854585202), endPoint.Address)));
                try
                {
                    bool sendFailed = !(client.Send(request, request.Length, endPoint) == request.Length);
                    if (sendFailed)
                    {
                        throw notResponding;
                    }
                    IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                    // The reply is taken from whichever sender answers, and the header records
                    // that sender's address rather than the endpoint's.
                    byte[] response = client.Receive(ref sender);
                    DeviceHeader header = new DeviceHeader(sender.Address, Encoding.ASCII.GetString(response));
                    bool valid = !header.Equals(default(DeviceHeader));
                    if (valid)
                    {
                        devices.Add(header);
                    }

                    else
                    {
                        throw notResponding;
                    }

                    // Runs after the reply is read, so an endpoint must both answer and share a
                    // local subnet.
                    bool notInSubnet = FindLocalAddressInSubnet(endPoint.Address) == null;
                    if (notInSubnet)
                    {
                        throw new DeviceErrorException(new UserMessage(string.Format(StringPool.GetString(-854583443), endPoint.Address)));
                    }
                }
                catch (SocketException)
                {

                    throw notResponding;
                }
            }

            return devices;
        }
    }
}
