using System;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Devices;

/// <summary>
/// One network plate of a device: its socket, its slice of the shared frame buffer and the times
/// of its last replies. The receive state, the buffer and the frame clock are shared by all
/// channels of the streaming device.
/// </summary>
internal sealed class UdpChannel
{
    public enum ReceiveState
    {
        Idle,
        Connected,
        Starting,
        Receiving,
        Interrupted,
        Stopped,
        Failed,
        Rejected
    }

    public static ReceiveState State;
    public static byte[] Buffer;
    public static DateTime StartTime;
    public static long CurrentTimestamp;
    public static long PreviousTimestamp;
    public static long TimeOffset;
    public static bool IsSynchronized;
    public static string RejectedAddresses;

    public UdpChannel(DeviceHeader header, int offset, byte bytesPerSensel, int index)
    {
        SensorSize = new Size(header.Device.data_width, header.Device.data_height);
        Length = SensorSize.Width * SensorSize.Height * bytesPerSensel;
        Offset = offset;
        Index = index;
        EndPoint = new IPEndPoint(header.Address, SdkConfig.Udp.StreamControlPort);
        Client = new UdpClient();
        Compression = header.GetCompressionType() == 1 ? UdpCompressionMode.Compression_1 : UdpCompressionMode.Uncompressed;
    }

    public int Length { get; }
    public int Offset { get; }
    public int Index { get; }
    public Size SensorSize { get; }
    public UdpClient Client { get; }
    public IPEndPoint EndPoint { get; }
    public UdpCompressionMode Compression { get; }
    public DateTime LastAliveReceived { get; set; }
    public DateTime LastKeepAliveSent { get; set; }
    public DateTime LastDataReceived { get; set; }
    public bool IsStopped { get; set; }
    public bool IsCleared { get; set; }
    public bool IsStreaming { get; set; }
}
