using System;
using System.Net;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Devices;

/// <summary>
/// Error reporting, copying and the network channel helpers of the device.
/// </summary>
public partial class EldedexDevice
{
    public virtual IEldedexDevice Clone()
    {
        return new EldedexDevice(this);
    }

    /// <summary>
    /// Records the error for the caller (LastError); null clears it.
    /// </summary>
    private void OnExceptionInDevice(Exception exception)
    {
        LastError = exception;
        if (exception != null)
            LogBridge.LogErrorException(exception);
    }

    /// <summary>
    /// A channel is ready once its device has answered since streaming began.
    /// </summary>
    private bool IsChannelReady(UdpChannel channel)
    {
        return channel.LastDataReceived >= UdpChannel.StartTime;
    }

    private bool IsCompressedChannel(UdpChannel channel)
    {
        return channel.Compression == UdpCompressionMode.Compression_1;
    }

    private IPEndPoint CreateEndPoint(IPAddress address)
    {
        return new IPEndPoint(address, SdkConfig.Udp.StreamControlPort);
    }
}
