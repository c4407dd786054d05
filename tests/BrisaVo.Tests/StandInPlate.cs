using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Devices;

namespace BrisaVo.Tests
{
    /// <summary>
    /// Starts the plate stand-in on this machine's own network address and a free port, and
    /// points the SDK at it.
    /// </summary>
    internal static class StandInPlate
    {
        public static PlateStandIn.PlateStandIn Start(Size size, int gain, int delay, ushort[] values, out string port)
        {
            // Takes the first IPv4 address of an up interface that is not loopback; First throws
            // if there is none.
            IPAddress address = NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => nic.OperationalStatus == OperationalStatus.Up)
                .SelectMany(nic => nic.GetIPProperties().UnicastAddresses)
                .Select(unicast => unicast.Address)
                .First(ip => ip.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(ip));
            var probe = new UdpClient(new IPEndPoint(address, 0));
            int free = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            probe.Close();
            SdkConfig.Udp.StreamControlPort = free;
            port = ConnectionNames.CONST_NET_IP + address;
            return new PlateStandIn.PlateStandIn(new IPEndPoint(address, free), size, gain, delay, values);
        }
    }
}
