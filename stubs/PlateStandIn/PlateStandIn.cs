// Stand-in for the BrisaVo network pressure plate (a device, not rebuilt). It answers the SDK's
// own UDP protocol on a local address: the discovery query with a JSON device header, the stream
// commands with their echoes, and streams raw frames of the device's size, built from the values
// it is given, in the SDK's 32-byte packet layout. It can also write the driver file (.mxd) of a
// device that reaches it.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Serialization;
using Newtonsoft.Json;

namespace PlateStandIn
{
    public sealed class PlateStandIn : IDisposable
    {
        private const int MaxPayload = 1024;
        private readonly UdpClient _socket;
        private readonly Size _size;
        private readonly int _gain;
        private readonly int _delay;
        private readonly ushort[] _values;
        private readonly Thread _listener;
        private Thread _streamer;
        private volatile bool _streaming;
        private volatile bool _closed;

        public PlateStandIn(IPEndPoint endPoint, Size size, int gain, int delay, ushort[] values)
        {
            _size = size;
            _gain = gain;
            _delay = delay;
            _values = Enumerable.Range(0, size.Width * size.Height).Select(i => values[i % values.Length]).ToArray();
            _socket = new UdpClient(endPoint);
            _listener = new Thread(Listen) { IsBackground = true };
            _listener.Start();
        }

        public string Serial { get; set; } = "1234";

        public int FramesSent { get; private set; }

        private void Listen()
        {
            while (!_closed)
            {
                IPEndPoint client = new IPEndPoint(IPAddress.Any, 0);
                byte[] request;
                try
                {
                    request = _socket.Receive(ref client);
                }
                catch (Exception)
                {
                    return;
                }

                string text = Encoding.ASCII.GetString(request);
                if (text == ModeStringCodec.GetRootLabel())
                    Reply(client, Header());
                else if (text.StartsWith("vidInit"))
                {
                    Reply(client, text.Split(',')[0]);
                    StartStream(client);
                }
                else if (text.StartsWith(ModeStringCodec.FormatOptionalIndex(null)))
                    Reply(client, text);
                else if (text == ModeStringCodec.GetBaseLabel() || text == ModeStringCodec.GetAlternateLabel())
                {
                    _streaming = false;
                    Reply(client, text);
                }
            }
        }

        private string Header()
        {
            var header = new DeviceHeaderJson
            {
                signature = "PlateStandIn",
                serial = Serial,
                firmware = "30",
                data_pcb = new DeviceHeader.PcbData2 { gain = "Gain" + _gain, delay = "Delay" + _delay },
                device = new DeviceHeader.SensorGeometry { data_width = (byte)_size.Width, data_height = (byte)_size.Height, phy_width = _size.Width, phy_height = _size.Height },
                frame = new DeviceHeader.FrameRegion { width = (byte)_size.Width, height = (byte)_size.Height }
            };
            return JsonConvert.SerializeObject(header);
        }

        private void Reply(IPEndPoint client, string text)
        {
            byte[] data = Encoding.ASCII.GetBytes(text);
            _socket.Send(data, data.Length, client);
        }

        private void StartStream(IPEndPoint client)
        {
            _streaming = false;
            _streamer?.Join();
            _streaming = true;
            _streamer = new Thread(() => Stream(client)) { IsBackground = true };
            _streamer.Start();
        }

        /// <summary>
        /// One frame every 20 ms, each its own session, split into packets of at most 1 KiB.
        /// </summary>
        private void Stream(IPEndPoint client)
        {
            byte[] frame = new byte[_values.Length * 2];
            Buffer.BlockCopy(_values, 0, frame, 0, frame.Length);
            var started = DateTime.Now;
            uint session = 0;
            while (_streaming && !_closed)
            {
                Thread.Sleep(20);
                session++;
                uint timestamp = (uint)(DateTime.Now - started).TotalMilliseconds;
                for (int offset = 0; offset < frame.Length; offset += MaxPayload)
                {
                    int length = Math.Min(MaxPayload, frame.Length - offset);
                    byte[] packet = new byte[SdkConfig.Udp.PacketPayload + length];
                    Encoding.ASCII.GetBytes("SH").CopyTo(packet, 0);
                    BitConverter.GetBytes(session).CopyTo(packet, 2);
                    BitConverter.GetBytes((ushort)frame.Length).CopyTo(packet, 6);
                    BitConverter.GetBytes((ushort)length).CopyTo(packet, 8);
                    BitConverter.GetBytes((ushort)offset).CopyTo(packet, 10);
                    BitConverter.GetBytes(timestamp).CopyTo(packet, 24);
                    Array.Copy(frame, offset, packet, SdkConfig.Udp.PacketPayload, length);
                    try
                    {
                        _socket.Send(packet, packet.Length, client);
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
                FramesSent++;
            }
        }

        public void Dispose()
        {
            _closed = true;
            _streaming = false;
            _socket.Close();
        }

        /// <summary>
        /// PlateStandIn.exe address port width height gain delay values [driver.mxd], where values
        /// is a comma-separated list that fills the frame row by row, repeated as needed. With a
        /// driver path it first writes a driver file of a device that reaches this stand-in.
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length != 7 && args.Length != 8)
            {
                Console.Error.WriteLine("PlateStandIn.exe address port width height gain delay v1,v2,... [driver.mxd]");
                Environment.Exit(2);
            }

            var endPoint = new IPEndPoint(IPAddress.Parse(args[0]), int.Parse(args[1]));
            var size = new Size(int.Parse(args[2]), int.Parse(args[3]));
            var values = args[6].Split(',').Select(ushort.Parse).ToArray();
            if (args.Length == 8)
            {
                var settings = new EldedexSettings { Port = ConnectionNames.CONST_NET_IP + endPoint.Address, DeviceSize = size, Gain = int.Parse(args[4]), Delay = int.Parse(args[5]) };
                using (var file = File.Create(args[7]))
                    new BinarySerializer().Serialize(file, new EldedexDevice(settings));
                Console.WriteLine($"Driver {args[7]} written");
            }

            using (new PlateStandIn(endPoint, size, int.Parse(args[4]), int.Parse(args[5]), values))
            {
                Console.WriteLine($"Plate stand-in on udp://{endPoint}");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
