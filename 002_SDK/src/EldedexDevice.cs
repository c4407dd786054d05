/*
 * Acquires sensor frames from one or more devices over USB or UDP, turns raw byte buffers into
 * timestamped Frame objects and, in batch mode, groups them into fixed-period batch frames for the
 * user. Connect selects the protocol, sizes a frame, discovers network devices or opens USB
 * devices, and resets the timer and batch state; ReadOne and acquireData only work after it.
 * Network streaming shares static UdpChannel state: one pool worker per channel writes its packets
 * into its own slice of one shared buffer, while StreamNetwork or StreamProcessed watches liveness
 * and ends the session. Timestamp changes and decoding of the shared buffer happen under a lock on
 * UdpChannel.Buffer, and every decoded frame goes into the bounded internal frame buffer.
 */
using BrisaVo.SDK;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Devices.DataPcb;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

[SerializationVersion(1)]
[SerializationGuid("804A7988-F26A-4790-8873-356C01E8AEC2")]
public partial class EldedexDevice : AAcquisitionDevice, IEldedexDevice, IDisposable, IMemoryDevice
{
    /// <summary>
    /// One header per discovered network device; its position gives each UdpChannel its index and
    /// byte offset. StreamNetwork sets it to null when it ends, so ReadNetworkFrame discovers
    /// devices again.
    /// </summary>
    private DeviceHeader[] _deviceHeaders;
    /// <summary>
    /// Number of the batch period the current accumulator covers, computed as frame ticks divided
    /// by _batchPeriodTicks.
    /// </summary>
    private long _batchIndex;
    /// <summary>
    /// Length of one batch in 100 ns ticks, 1e7 / BatchModeFps; for example 20 fps gives 500000
    /// ticks.
    /// </summary>
    private double _batchPeriodTicks;
    /// <summary>
    /// USB timestamps are _startTime plus this timer's elapsed milliseconds.
    /// </summary>
    private AcquisitionTimer _timer;
    /// <summary>
    /// Bytes in one whole frame: sensel count times BytesPerSensel, set in Connect; for example 100
    /// sensels at 2 bytes give 200. The shared UDP buffer has exactly this size.
    /// </summary>
    private int _frameByteSize;
    /// <summary>
    /// Previous frame passed to AddToBatch, reused to fill one skipped batch period.
    /// </summary>
    private IDataFrame _lastFrame;
    /// <summary>
    /// Collects the frames of the batch period numbered _batchIndex.
    /// </summary>
    private FrameAccumulator _accumulator;
    private DeviceProtocol _protocol;
    /// <summary>
    /// Time origin: packet timestamps, given in milliseconds, are added to it.
    /// </summary>
    private DateTime _startTime;
    /// <summary>
    /// Built in every constructor and again in Connect; also answers the serial number, firmware
    /// and device info queries.
    /// </summary>
    private UsbDeviceGroup _usbDevices;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly Memory _memoryDevice;

    public EldedexDevice(EldedexSettings settings)
        : base(settings)
    {
        // base(settings) runs first; a null settings argument then throws
        // EldedexSerializationException.
        this.settings = settings ?? throw new EldedexSerializationException(nameof(settings));
        DeviceState = AcquisitionDeviceState.Uninitialized;
        _usbDevices = new UsbDeviceGroup(settings);
    }

    /// <summary>
    /// Copies the base state and FileName, but builds its own UsbDeviceGroup from the settings
    /// instead of sharing the source's.
    /// </summary>
    public EldedexDevice(EldedexDevice device)
        : base(device)
    {
        _usbDevices = new UsbDeviceGroup(GetSettings());
        FileName = device.FileName;
    }

    public EldedexDevice(MxSerializationInfo info) : base(info) { _usbDevices = new UsbDeviceGroup(GetSettings()); }

    /// <summary>
    /// Runs the whole network session on the acquisition thread: splits the shared buffer among
    /// channels, starts one receiver per channel, waits until all are ready, watches them until
    /// streaming ends, then asks each device to stop and closes every socket.
    /// </summary>
    private void StreamNetwork()
    {
        // Set before any receiver is queued, so the first receiver that gets a reply moves the
        // state to Receiving and starts the clock, as ReceiveChannel's Starting case does.
        UdpChannel.State = UdpChannel.ReceiveState.Starting;
        // One frame-sized buffer for all channels; it is also the lock object for the shared
        // timestamps.
        UdpChannel.Buffer = new byte[_frameByteSize];
        UdpChannel[] channels;
        int offset = 0;
        channels = new UdpChannel[_deviceHeaders.Length];
        // Offsets accumulate; two channels of 400 bytes each get offsets 0 and 400.
        for (int idx = 0; idx < channels.Length; idx++)
        {
            channels[idx] = new UdpChannel(_deviceHeaders[idx], offset, (byte)GetSettings().BytesPerSensel, idx);
            offset += channels[idx].Length;
        }

        // ReceiveChannel sends the milliseconds elapsed since this moment in its start request.
        UdpChannel.StartTime = DateTime.Now;
        foreach (var channel in channels)
            ThreadPool.QueueUserWorkItem(new WaitCallback(ReceiveChannel), channel);

        bool ready = false;
        // Up to 4 × channel count rounds of 50 polls 10 ms apart, about 2 s per channel; two
        // channels wait at most 4 s.
        for (int retry = 0; (retry < 4 * channels.Length) && (!ready); retry++)
        {
            for (int idx = 0; idx < 50; idx++)
            {
                ready = channels.Count(IsChannelReady) == channels.Length;
                if (ready) break;

                Thread.Sleep(10);
            }
        }

        // A DeviceOverloadException already reported by a receiver is kept instead of being
        // replaced by the not-ready error.
        if (!ready && !(LastError is DeviceOverloadException))
        {
            DeviceState = AcquisitionDeviceState.Error;
            OnExceptionInDevice(new DeviceNotReadyException(nameof(StreamNetwork)));

            // Stopped keeps the watch loops below from running, since they require Receiving.
            UdpChannel.State = UdpChannel.ReceiveState.Stopped;
        }

        var keepAlive = Encoding.ASCII.GetBytes(ModeStringCodec.FormatOptionalIndex(null));

        var end = channels.Length;
        // Processed mode uses StreamProcessed, which also paces decoding when every channel is
        // compressed; otherwise receivers decode frames themselves through AdvanceTimestamp.
        if (GetSettings().UdpMode == UdpStreamingMode.Processed)
            StreamProcessed(channels);
        else
        {
            string errorMessage = string.Empty;
            // Each pass sends a keep-alive to a channel silent for over 10 s, at most once per 0.5
            // s, and names every channel whose last data is older than the configured delay.
            while ((DeviceState == AcquisitionDeviceState.Started) && (UdpChannel.State == UdpChannel.ReceiveState.Receiving))
            {
                for (int idx = 0; idx < end; idx++)
                {
                    var now = DateTime.Now;
                    var span = now.Subtract(channels[idx].LastAliveReceived);
                    if (span.TotalSeconds > 10)
                    {
                        span = now.Subtract(channels[idx].LastKeepAliveSent);
                        if (span.TotalSeconds > 0.5)
                        { channels[idx].Client.Send(keepAlive, keepAlive.Length); channels[idx].LastKeepAliveSent = DateTime.Now; }
                    }

                    span = now.Subtract(channels[idx].LastDataReceived);
                    if (span.TotalSeconds > SdkConfig.Udp.AllowedDelayFromLastReceivedInSeconds)
                        errorMessage += channels[idx].EndPoint.Address.ToString() + Environment.NewLine;
                }

                // Failed ends this loop and also the receivers' loops, which run only while the
                // state is Receiving.
                if (errorMessage != string.Empty)
                {
                    UdpChannel.State = UdpChannel.ReceiveState.Failed;
                    OnExceptionInDevice(new UnexpectedDeviceResponseException(
                        "The response of this IPs is delayed: " + Environment.NewLine + errorMessage +
                        "You should try to call Disconnect() and refresh your network."));
                }
                else
                {
                    Thread.Sleep(100);
                }
            }
        }

        _timer.Stop();

        // Error reports already raised by a receiver or by the loop are kept; only a failure
        // without one gets a generic UnexpectedDeviceResponseException.
        if (UdpChannel.State == UdpChannel.ReceiveState.Failed)
        {
            DeviceState = AcquisitionDeviceState.Error;
            if (!(LastError is UnexpectedDeviceResponseException) && !(LastError is DeviceOverloadException))
                OnExceptionInDevice(new UnexpectedDeviceResponseException(null));
        }
        else
        {
            // Up to three rounds 100 ms apart send the close request to each channel not yet
            // stopped; a receiver sets IsStopped on a StreamStop or StreamStart reply, and a
            // socket that reports no connection counts as stopped and as disconnected.
            var close = Encoding.ASCII.GetBytes(ModeStringCodec.GetBaseLabel());

            bool allStopped = false;
            bool anyDisconnected = false;
            for (int attempt = 0; (attempt < 3) && (!allStopped); attempt++)
            {
                allStopped = true;
                for (int idx = 0; idx < channels.Length; idx++)
                {
                    if (!channels[idx].IsStopped)
                        if (channels[idx].Client.Client.Connected)
                        { channels[idx].Client.Send(close, close.Length); allStopped = false; }
                        else
                        { channels[idx].IsStopped = true; anyDisconnected = true; }
                }

                Thread.Sleep(100);
            }

            // The normal Uninitialized state and the cleared error are set only if every receiver
            // was ready and every channel acknowledged the close.
            if (!anyDisconnected && ready)
            {
                DeviceState = AcquisitionDeviceState.Uninitialized;
                OnExceptionInDevice(null);
            }

            // Rejected is set by a receiver on a critical-error packet; it replaces the
            // Uninitialized state set above with Error and lists the rejected addresses.
            if (UdpChannel.State == UdpChannel.ReceiveState.Rejected)
            {
                DeviceState = AcquisitionDeviceState.Error;
                OnExceptionInDevice(new UnexpectedDeviceResponseException("The System is not prepared to support this client at this moment: " + UdpChannel.RejectedAddresses));
            }
        }

        // Exceptions are swallowed so every channel gets closed; receivers still blocked in
        // Receive leave through their Interrupted or ObjectDisposedException handlers.
        for (int idx = 0; idx < channels.Length; idx++)
        {
            try
            {
                channels[idx].Client.Close();
            }
            catch { }
        }

        // ReadNetworkFrame rediscovers devices when this is null.
        _deviceHeaders = null;
    }

    /// <summary>
    /// Watch loop for processed mode; when every channel is compressed it also emits one frame per
    /// batch period from the shared buffer, so frames keep flowing while devices send only changes.
    /// </summary>
    private void StreamProcessed(UdpChannel[] channels)
    {
        int idx;
        string errorMessage;

        // Period in ticks, truncated; 30 fps gives 333333 ticks.
        var period = (long)Math.Truncate(1e7 / GetSettings().BatchModeFps);
        var compressed = channels.All(IsCompressedChannel);
        while ((DeviceState == AcquisitionDeviceState.Started) && (UdpChannel.State == UdpChannel.ReceiveState.Receiving))
        {
            if (compressed)
            {
                var now = DateTime.Now;
                lock (UdpChannel.Buffer)
                {
                    // diff is how far the decoded time, corrected by TimeOffset, lags the wall
                    // clock. Sync starts once it exceeds 1000000 ticks (100 ms); then each pass
                    // with diff over one period decodes one frame and moves CurrentTimestamp
                    // forward by exactly one period.
                    var diff = now.Ticks - UdpChannel.CurrentTimestamp - UdpChannel.TimeOffset;
                    if (!UdpChannel.IsSynchronized) UdpChannel.IsSynchronized = diff > 1000000;
                    if (UdpChannel.IsSynchronized && diff > period)
                    {
                        UdpChannel.PreviousTimestamp = UdpChannel.CurrentTimestamp;
                        UdpChannel.CurrentTimestamp += period;
                        DecodeFrames(UdpChannel.Buffer, _frameByteSize, UdpChannel.PreviousTimestamp, UdpChannel.CurrentTimestamp);
                    }
                }
            }

            errorMessage = string.Empty;
            var keepAlive = Encoding.ASCII.GetBytes(ModeStringCodec.FormatOptionalIndex(null));
            for (idx = 0; idx < channels.Length; idx++)
            {
                var now = DateTime.Now;
                var span = now.Subtract(channels[idx].LastAliveReceived);
                if (span.TotalSeconds > 10)
                {
                    span = now.Subtract(channels[idx].LastKeepAliveSent);
                    if (span.TotalSeconds > 0.5)
                    { channels[idx].Client.Send(keepAlive, keepAlive.Length); channels[idx].LastKeepAliveSent = DateTime.Now; }
                }

                bool delay;
                switch (channels[idx].Compression)
                {
                    // Uncompressed channels count as delayed after 1 s without data.
                    case UdpCompressionMode.Uncompressed:
                        delay = now.Subtract(channels[idx].LastDataReceived).TotalSeconds > 1;
                        break;
                    case UdpCompressionMode.Compression_1:
                        {
                            // Compressed channels count as delayed only after 15 s without an
                            // alive message.
                            delay = now.Subtract(channels[idx].LastAliveReceived).TotalSeconds > 15;

                            // A live compressed channel that sent no data for 0.5 s and is not
                            // streaming gets its slice zeroed once, with sync forced so paced
                            // frames continue.
                            if (!delay && !channels[idx].IsCleared && (now.Subtract(channels[idx].LastDataReceived).TotalSeconds > 0.5) && (!channels[idx].IsStreaming))
                            {
                                Array.Clear(UdpChannel.Buffer, channels[idx].Offset, channels[idx].Length);
                                channels[idx].IsCleared = true;
                                UdpChannel.IsSynchronized = true;
                            }
                        }
                        break;
                    default:
                        throw new NotSupportedException(string.Format("{0} type was not supported.", channels[idx].Compression));
                }

                if (delay)
                    errorMessage = errorMessage + channels[idx].EndPoint.Address?.ToString() + Environment.NewLine;
            }

            if (errorMessage != string.Empty)
            {
                UdpChannel.State = UdpChannel.ReceiveState.Failed;
                OnExceptionInDevice(new UnexpectedDeviceResponseException("The response of this IPs is delayed: " + Environment.NewLine + errorMessage +
                    "You should try to call Disconnect() and refresh your network."));
            }
            else
            {
                // Sleeps only when a period exceeds 10 ms, under 100 fps; faster rates loop
                // without sleeping to keep pace.
                if (period / 10000d > 10)
                    Thread.Sleep(10);
            }
        }
    }

    /// <summary>
    /// Pool worker for one channel: sends the start request, waits for the first reply, advances
    /// the shared state machine, then hands the reply to the raw or compressed receive loop.
    /// </summary>
    private void ReceiveChannel(object state)
    {
        Thread.CurrentThread.Priority = GetSettings().DevicePriority;
        var channel = (UdpChannel)state;
        byte[] data;

        var elapsed = (long)Math.Truncate((DateTime.Now.Subtract(UdpChannel.StartTime)).TotalMilliseconds);
        data = Encoding.ASCII.GetBytes(ModeStringCodec.FormatUdpMode(GetSettings().UdpMode, 0, elapsed, 30));
        channel.Client.Connect(channel.EndPoint);
        // A short send marks the device in Error and ends this receiver without entering a loop.
        if (channel.Client.Send(data, data.Length) != data.Length)
        {
            DeviceState = AcquisitionDeviceState.Error;
            OnExceptionInDevice(new SocketException());
            return;
        }

        // Compression is used only when the header reports type 1 and the mode is Processed.
        var compression = _deviceHeaders[channel.Index].GetCompressionType() == 1 && GetSettings().UdpMode == UdpStreamingMode.Processed
            ? UdpCompressionMode.Compression_1
            : UdpCompressionMode.Uncompressed;
        int timeout;
        switch (compression)
        {
            // The timeout covers this first receive and every later one; a timeout in the loops
            // turns into Failed.
            case UdpCompressionMode.Uncompressed: timeout = 2000; break;
            case UdpCompressionMode.Compression_1: timeout = 30000; break;
            default: throw new NotSupportedException();
        }

        channel.Client.Client.ReceiveTimeout = timeout;
        var sender = new IPEndPoint(IPAddress.Any, 0);
        try
        {
            data = channel.Client.Receive(ref sender);
        }
        catch (SocketException ex)
        {
            DeviceState = AcquisitionDeviceState.Error;
            OnExceptionInDevice(ex);
            return;
        }
        // The state decides what happens: the first channel to answer while Starting switches to
        // Receiving, restarts the timer, sets _startTime and decodes the still-empty buffer as an
        // initial frame; later channels see Receiving and go on. Interrupted becomes Stopped; any
        // other state ends this receiver.
        switch (UdpChannel.State)
        {
            case UdpChannel.ReceiveState.Idle:
                UdpChannel.State = UdpChannel.ReceiveState.Connected;
                UdpChannel.PreviousTimestamp = DateTime.Now.Ticks;
                UdpChannel.CurrentTimestamp = DateTime.Now.Ticks;
                break;
            case UdpChannel.ReceiveState.Starting:
                UdpChannel.State = UdpChannel.ReceiveState.Receiving;
                _timer.Reset();
                _timer.Start();
                _startTime = DateTime.Now;
                UdpChannel.CurrentTimestamp = _startTime.Ticks;
                lock (UdpChannel.Buffer) { DecodeFrames(UdpChannel.Buffer, _frameByteSize, UdpChannel.CurrentTimestamp, UdpChannel.CurrentTimestamp); }
                break;
            case UdpChannel.ReceiveState.Interrupted:
                UdpChannel.State = UdpChannel.ReceiveState.Stopped;
                return;
            case UdpChannel.ReceiveState.Receiving:
                break;
            default:
                return;
        }

        switch (compression)
        {
            case UdpCompressionMode.Uncompressed:
                ReceiveRaw(channel, sender, data);
                break;
            case UdpCompressionMode.Compression_1:
                ReceiveCompressed(channel, sender, data);
                break;
            default:
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Under the buffer lock, moves the shared clock forward only; an equal or older timestamp
    /// produces no frame. The decoded frame carries the previous timestamp, since DecodeFrames
    /// stamps its first frame with from: with Current 1000 and a new 1500, the frame is stamped
    /// 1000 and Current becomes 1500.
    /// </summary>
    private void AdvanceTimestamp(long timestamp)
    {
        lock (UdpChannel.Buffer)
        {
            if (timestamp > UdpChannel.CurrentTimestamp)
            {
                UdpChannel.PreviousTimestamp = UdpChannel.CurrentTimestamp;
                UdpChannel.CurrentTimestamp = timestamp;
                DecodeFrames(UdpChannel.Buffer, _frameByteSize, UdpChannel.PreviousTimestamp, UdpChannel.CurrentTimestamp);
            }
        }
    }

    /// <summary>
    /// Receive loop for uncompressed channels: packets shorter than a payload are control messages,
    /// longer ones carry bytes copied into this channel's slice at their payload offset.
    /// </summary>
    private void ReceiveRaw(UdpChannel channel, IPEndPoint sender, byte[] data)
    {
        uint lastSession = 0;
        do
        {
            // Packets from any other address are skipped, but the loop still reads the next one.
            if (sender.Address.Equals(channel.EndPoint.Address))
            {
                if (data.Length < SdkConfig.Udp.PacketPayload)
                {
                    switch (ModeStringCodec.ParseModeBytes(data))
                    {
                        case PacketType.StreamInit:
                            // StreamInit refreshes all three liveness times, so neither
                            // keep-alives nor delay errors follow at once.
                            channel.LastDataReceived = channel.LastKeepAliveSent = channel.LastAliveReceived = DateTime.Now;
                            break;
                        case PacketType.Parameter:
                            channel.LastAliveReceived = DateTime.Now;
                            break;
                        case PacketType.StreamStop:
                        // Either reply marks the channel stopped, which the close rounds in
                        // StreamNetwork wait for.
                        case PacketType.StreamStart:
                            channel.IsStopped = true;
                            break;
                        case PacketType.Error:
                            // Failed, and the early return, end this receiver; the other loops
                            // stop because the state is no longer Receiving.
                            UdpChannel.State = UdpChannel.ReceiveState.Failed;
                            OnExceptionInDevice(new DeviceOverloadException());
                            return;
                        case PacketType.Acknowledge:
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                }
                else
                {
                    try
                    {
                        var packet = new PacketReceived(data);
                        channel.LastDataReceived = DateTime.Now;
                        // break leaves the do-while, ending this receiver; StreamNetwork reports
                        // the collected addresses.
                        if (packet.IsCriticalError)
                        {
                            UdpChannel.State = UdpChannel.ReceiveState.Rejected;
                            UdpChannel.RejectedAddresses = UdpChannel.RejectedAddresses + sender.Address?.ToString() + Environment.NewLine;
                            break;
                        }

                        long start = packet.payload_offset;
                        long count = packet.payload_size;
                        // Bounds are checked against both the packet and the slice: with a
                        // 400-byte slice, offset 300 and size 150 give 450, so the packet is
                        // ignored.
                        if (start < 0 || count < 0 || packet.payload == null || count > packet.payload.Length || start + count > channel.Length)
                        {
                            LogBridge.LogWarning(string.Format("Packet from IP: {0} was ignored because its payload does not fit the frame", sender.Address));
                        }
                        else if (lastSession <= packet.frame_number)
                        {
                            Array.Copy(packet.payload, 0, UdpChannel.Buffer, channel.Offset + packet.payload_offset, (int)packet.payload_size);
                            if (lastSession < packet.frame_number)
                            {
                                // Packet timestamps are milliseconds after _startTime; 250 becomes
                                // _startTime + 250 ms.
                                var timestamp = _startTime.AddMilliseconds(packet.timestamp);
                                AdvanceTimestamp(timestamp.Ticks);
                            }

                            // lastSession starts at 0, so the first packet is accepted whatever
                            // its frame number.
                            lastSession = packet.frame_number;
                        }
                    }
                    catch (EldedexPacketReceivedException ex) { LogBridge.LogWarning(string.Format("Packet from IP: {0} was ignored because {1}", sender.Address, ex.Message)); }
                }
            }

            try
            {
                data = channel.Client.Receive(ref sender);
            }
            catch (SocketException ex)
            {
                // A timeout becomes Failed and an interrupt becomes Interrupted, both ending the
                // loop; other socket errors are rethrown.
                switch (ex.SocketErrorCode)
                {
                    case SocketError.TimedOut:
                        UdpChannel.State = UdpChannel.ReceiveState.Failed;
                        break;
                    case SocketError.Interrupted:
                        UdpChannel.State = UdpChannel.ReceiveState.Interrupted;
                        break;
                    default:
                        throw;
                }
            }
            catch (ObjectDisposedException)
            {
                UdpChannel.State = UdpChannel.ReceiveState.Failed;
            }

        } while (UdpChannel.State == UdpChannel.ReceiveState.Receiving);
    }

    /// <summary>
    /// Receive loop for compressed channels: each packet carries 3-byte entries, a big-endian
    /// 2-byte sensel position and a 1-byte value, rebuilt into a private array that is copied into
    /// the shared slice once every byte of one frame number has arrived.
    /// </summary>
    private void ReceiveCompressed(UdpChannel channel, IPEndPoint sender, byte[] data)
    {
        // Arrival time of the current packet, used to compute TimeOffset.
        var lastRead = DateTime.Now;
        uint session = 0;
        byte[] source = new byte[channel.Length];
        int received = 0;
        bool complete = true;
        // Shift turns a sensel position into a byte index: 0 for 1 byte per sensel, 1 for 2 bytes,
        // so position 300 lands at byte 600.
        var shift = (byte)(GetSettings().BytesPerSensel - 1);
        do
        {
            if (sender.Address.Equals(channel.EndPoint.Address))
            {
                if (data.Length < SdkConfig.Udp.PacketPayload)
                {
                    switch (ModeStringCodec.ParseModeBytes(data))
                    {
                        case PacketType.StreamInit:
                            channel.LastDataReceived = channel.LastKeepAliveSent = channel.LastAliveReceived = DateTime.Now;
                            break;
                        case PacketType.Parameter:
                            channel.LastAliveReceived = DateTime.Now;
                            break;
                        case PacketType.StreamStop:
                        case PacketType.StreamStart:
                            channel.IsStopped = true;
                            break;
                        case PacketType.Error:
                            UdpChannel.State = UdpChannel.ReceiveState.Failed;
                            OnExceptionInDevice(new DeviceOverloadException());
                            return;
                        case PacketType.Acknowledge:
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                }
                else
                {
                    try
                    {
                        var packet = new PacketReceived(data);
                        channel.LastDataReceived = DateTime.Now;
                        if (packet.IsCriticalError)
                        {
                            UdpChannel.State = UdpChannel.ReceiveState.Rejected;
                            UdpChannel.RejectedAddresses = UdpChannel.RejectedAddresses + sender.Address?.ToString() + Environment.NewLine;
                            break;
                        }

                        // An empty packet zeroes the slice, sets TimeOffset to arrival time minus
                        // packet time, emits a frame and forces sync so StreamProcessed keeps
                        // pacing.
                        if (packet.IsEmptyPacket)
                        {
                            Array.Clear(UdpChannel.Buffer, channel.Offset, channel.Length);
                            channel.IsCleared = true;
                            var timestamp = _startTime.AddMilliseconds(packet.timestamp);
                            // Arrival at start + 1050 ms for packet time start + 1000 ms gives an
                            // offset of 50 ms, 500000 ticks.
                            UdpChannel.TimeOffset = lastRead.Subtract(timestamp).Ticks;
                            AdvanceTimestamp(timestamp.Ticks);
                            UdpChannel.IsSynchronized = true;
                        }
                        else
                        {
                            // A higher frame number restarts assembly and clears sync, so paced
                            // frames pause until the new frame is complete or the lag exceeds 100
                            // ms again.
                            if (session < packet.frame_number)
                            {
                                Array.Clear(source, 0, source.Length);
                                complete = true;
                                session = packet.frame_number;
                                received = 0;
                                UdpChannel.IsSynchronized = false;
                            }
                        }

                        if (session == packet.frame_number)
                        {
                            // Any malformed entry marks the frame incomplete and stops parsing
                            // this packet; the flag stays false until the next frame number.
                            for (int byteOrder = 0, position; byteOrder < packet.payload_size; byteOrder += 3)
                            {
                                if (packet.payload == null || byteOrder + 2 >= packet.payload.Length) { complete = false; break; }

                                // Bytes 0x01 and 0x2C give position 300; with width 20 that is
                                // column 0, row 15.
                                position = (packet.payload[byteOrder] << 8) + packet.payload[byteOrder + 1];
                                var column = position % channel.SensorSize.Width;
                                var row = (position - column) / channel.SensorSize.Width;
                                if (row >= channel.SensorSize.Height) { complete = false; break; }

                                var target = (row * channel.SensorSize.Width + column) << shift;
                                if (target < 0 || target >= source.Length) { complete = false; break; }

                                source[target] = packet.payload[byteOrder + 2];
                            }

                            // Frame is complete when the payload bytes counted equal frame_size
                            // and no entry was rejected, for example three 300-byte packets for a
                            // 900-byte frame.
                            received += packet.payload_size;
                            if (complete && received == packet.frame_size)
                            {
                                Array.Copy(source, 0, UdpChannel.Buffer, channel.Offset, channel.Length);
                                var span = lastRead.Subtract(_startTime.AddMilliseconds(packet.timestamp));
                                UdpChannel.TimeOffset = span.Ticks;
                                var timestamp = _startTime.AddMilliseconds(packet.timestamp);
                                AdvanceTimestamp(timestamp.Ticks);
                            }
                        }
                    }
                    catch (EldedexPacketReceivedException ex) { LogBridge.LogWarning(string.Format("Packet from IP: {0} was ignored because {1}", sender.Address, ex.Message)); }
                }
            }

            try
            {
                data = channel.Client.Receive(ref sender);
                lastRead = DateTime.Now;
            }
            catch (SocketException ex)
            {
                switch (ex.SocketErrorCode)
                {
                    case SocketError.TimedOut:
                        UdpChannel.State = UdpChannel.ReceiveState.Failed;
                        break;
                    case SocketError.Interrupted:
                        UdpChannel.State = UdpChannel.ReceiveState.Interrupted;
                        break;
                    default:
                        throw;
                }
            }
            catch (ObjectDisposedException)
            {
                UdpChannel.State = UdpChannel.ReceiveState.Failed;
            }

        } while (UdpChannel.State == UdpChannel.ReceiveState.Receiving);
    }

    /// <summary>
    /// Parses addresses from the Port setting, discovers one header per device, rejects the first
    /// bad header by exception, then checks the settings against all headers.
    /// </summary>
    private void DiscoverNetworkDevices()
    {
        List<IPAddress> addresses = new ConnectionAddressParser().ParseIpAddresses(GetSettings().Port);
        var endPoints = addresses.Select(CreateEndPoint).ToList();
        _deviceHeaders = NetworkDiscovery.DiscoverDevices(endPoints).ToArray();
        foreach (var header in _deviceHeaders)
            CheckHeader(header);

        new SettingsValidator().ValidateSettings(_deviceHeaders, GetSettings());
    }

    /// <summary>
    /// Rejects a header whose core is not operational, whose firmware field does not parse as a
    /// byte, or whose parsed value is below 25.
    /// </summary>
    private void CheckHeader(DeviceHeader header)
    {
        DeviceHeader.CoreState core = header.GetCore();
        if (!core.IsOperational())
        {
            var rebootMessage = UserMessage.RebootDevice(header.Address);
            throw new DeviceErrorException(rebootMessage, string.Format("{0} reported an invalid state: {1}", header.Address, core));
        }

        if (!byte.TryParse(header.GetFirmware(), out var result))
        {
            var message = new UserMessage(string.Format("{0} sent an unrecognized response: {1}", header.Address, header.GetFirmware()));
            throw new DeviceErrorException(message);
        }

        if (result < 25)
        {
            var message = new UserMessage(string.Format("{0} Insufficient performance: Temperature must be greater than 25°C", header.Address));
            throw new DeviceErrorException(message);
        }
    }

    /// <summary>
    /// Every constructor assumes the settings object is an EldedexSettings; the cast throws
    /// otherwise.
    /// </summary>
    public EldedexSettings GetSettings()
    {
        return (EldedexSettings)settings;
    }

    public Memory _memory => _memoryDevice;

    /// <summary>
    /// Same effect as Disconnect.
    /// </summary>
    public void Dispose()
    {
        Disconnect();
    }

    /// <summary>
    /// Gets serial number of the Device.
    /// </summary>
    public string GetSerialNumber()
    {
        return _usbDevices.GetSerialNumber2();
    }

    public string GetFirmwareVersion()
    {
        return _usbDevices.GetFirmwareVersion2();
    }

    public IDeviceInfo GetDeviceInfo()
    {
        return _usbDevices.GetDeviceInfo2();
    }

    /// <summary>
    /// Batch number is floor(ticks / period). When a frame starts a new period, the previous batch
    /// is built and queued; if exactly one period was skipped and frames are pending, a gap batch
    /// is built from the last and current frames. With period 500000, a frame at 1250000 ticks
    /// after one at index 0 gives index 2 and a gap batch starting at 500000.
    /// </summary>
    private void AddToBatch(IDataFrame frame)
    {
        var index = (long)(frame.TimeStamp.Ticks / _batchPeriodTicks);
        if (index != _batchIndex)
        {
            var built = _accumulator.BuildFrame();
            if (built != null)
            {
                EnqueueBatch(built);
                if (index - _batchIndex == 2 && _totalFramesToUser < _totalFramesReceived)
                {
                    _accumulator = new FrameAccumulator(settings.DeviceSize, (long)((index - 1) * _batchPeriodTicks));
                    _accumulator.Accumulate(_lastFrame);
                    _accumulator.Accumulate(frame);
                    var gapFrame = _accumulator.BuildFrame();
                    EnqueueBatch(gapFrame);
                }
            }

            _accumulator = new FrameAccumulator(settings.DeviceSize, (long)(index * _batchPeriodTicks));
            _batchIndex = index;
        }

        _accumulator.Accumulate(frame);
        _lastFrame = frame;
    }

    /// <summary>
    /// Bounded queue holding at most BatchModeBufferSize batches; the oldest is dropped. The
    /// counter feeds the gap check in AddToBatch.
    /// </summary>
    private void EnqueueBatch(IDataFrame frame)
    {
        lock (_userFrameBuffer)
        {
            _userFrameBuffer.Enqueue(frame);
            if (_userFrameBuffer.Count > GetSettings().BatchModeBufferSize)
                _userFrameBuffer.Dequeue();
        }
        _totalFramesToUser++;
    }

    /// <summary>
    /// Splits byteCount into whole frames, ignoring a trailing partial frame; fewer than one frame
    /// does nothing. Timestamps start at from and step by (to − from) / frameCount: three frames
    /// from 0 to 300 get 0, 100 and 200.
    /// </summary>
    private void DecodeFrames(byte[] matrix, int byteCount, long from, long to)
    {
        int byteOrder = 0;
        long timestamp = from;
        int frameCount = byteCount / _frameByteSize;
        if (frameCount == 0)
            return;

        var skips = (to - from) / frameCount;
        var size = settings.DeviceSize;
        var length = size.Width * size.Height;
        for (int index = 0; index < frameCount; index++)
        {
            var raw = new ushort[length];
            // Two-byte sensels are read with BitConverter from consecutive byte pairs; one-byte
            // sensels are widened to ushort by Array.Copy.
            if (GetSettings().BytesPerSensel == 2)
            {
                matrix[byteOrder + 1] &= 15;
                for (int sensel = 0, position = byteOrder; sensel < length; sensel++, position += 2)
                {
                    raw[sensel] = BitConverter.ToUInt16(matrix, position);
                }
            }
            else
            {
                Array.Copy(matrix, byteOrder, raw, 0, length);
            }

            // Each frame records the Gain and Delay settings current at decoding time.
            var frame = new Frame(size, raw, new DateTime(timestamp), new GainDelay
            {
                Gain = GetSettings().Gain,
                Delay = GetSettings().Delay
            });

            lock (_internalFrameBuffer)
            {
                _internalFrameBuffer.Enqueue(frame);
                // _internalFrameBuffer keeps at most the 2000 newest frames.
                if (_internalFrameBuffer.Count > 2000)
                    _internalFrameBuffer.Dequeue();
            }

            // Compared with _totalFramesToUser in AddToBatch to decide whether a gap batch is
            // worth building.
            _totalFramesReceived++;

            if (GetSettings().ReadingMode == EldedexReadingMode.Batch) AddToBatch(frame);
            timestamp += skips;
            byteOrder += _frameByteSize;
        }
    }

    /// <summary>
    /// Only EldedexException is turned into the Error state and reported here; other exceptions
    /// propagate out of acquireData.
    /// </summary>
    protected override void acquireData()
    {
        try
        {
            if (GetSettings().IsNetworkDevice())
                StreamNetwork();
            else
                StreamUsb();
        }
        catch (EldedexException ex)
        {
            DeviceState = AcquisitionDeviceState.Error;
            OnExceptionInDevice(ex);
            return;
        }
    }

    /// <summary>
    /// Calls ReadUsbFrames until it returns false or the state leaves Started. Each restart within
    /// 4 s of the previous one raises a counter and its sleep, 120 ms per count; the sixth throws.
    /// Passes where the devices do not all match skip the read but still count.
    /// </summary>
    private void StreamUsb()
    {
        int conteoOut = 0;
        DateTime dttm = DateTime.Now;
        while (DeviceState == AcquisitionDeviceState.Started)
        {
            if (_usbDevices.AllDevicesMatch(true) && !ReadUsbFrames())
            {
                break;
            }

            if (dttm.AddSeconds(4) < DateTime.Now)
                conteoOut = 0;

            dttm = DateTime.Now;
            conteoOut++;

            if (conteoOut > 5)
            {
                var userMessage = new UserMessage(@"Device initialization failed." + _usbDevices.GetSerialNumbers() +
                    ". Communication between PC - Device is poor, no more data is flowing through USB/USB HOST" +
                    ". \n Try the following options: \n 1. Call Disconnect(), Reset USB driver by plugging out/plugin in and then Call Connect(). \n 2. Try connecting to other USB port.\n 3. Check environmental factors (e.g. Noise from power saver plugs etc.)\n 4. Restart system and then try to connect.");
                throw new DeviceErrorException(userMessage);
            }

            Thread.Sleep(120 * conteoOut);
        }
    }

    /// <summary>
    /// Reads continuously into one buffer sized for all devices; each read's frames are spread
    /// between the previous and current timer readings. Returns true to ask StreamUsb for a retry.
    /// </summary>
    private bool ReadUsbFrames()
    {
        try
        {
            long timeStamp;

            var matrix = new byte[_usbDevices.GetTotalBufferedBytes()];

            timeStamp = 0;

            if (DeviceState == AcquisitionDeviceState.Started)
            {
                _timer.Reset();
                _timer.Start();
                _startTime = DateTime.Now;
                timeStamp = _startTime.AddMilliseconds(_timer.ElapsedMilliseconds).Ticks;
            }

            // This loop exits when the state leaves Started, and then false ends StreamUsb, or on a
            // failed read, whose E2002 is logged below and returns true, so StreamUsb retries.
            while (DeviceState == AcquisitionDeviceState.Started)
            {
                var (failed, bytesRead) = _usbDevices.ReadFrames(matrix);
                if (failed)
                {
                    throw new DeviceErrorException(ErrorCode.E2002, _usbDevices.BuildErrorMessage(ErrorCode.E2002, new object[] { bytesRead }));
                }
                else
                {
                    var nextTimeStamp = _startTime.AddMilliseconds(_timer.ElapsedMilliseconds).Ticks;
                    DecodeFrames(matrix, bytesRead, timeStamp, nextTimeStamp);
                    timeStamp = nextTimeStamp;
                }
            }

            return false;
        }
        catch (InvalidOperationException ex)
        {
            // Retried only while some device is not ready; otherwise rethrown. Pipe and
            // not-connected messages are retried without logging.
            if (!_usbDevices.AllDevicesReady())
            {
                if (ex.Message.Contains("ReadPipe") || ex.Message.Contains("WritePipe"))
                    return true;

                if (ex.Message.Contains("Device is not connected."))
                    return true;

                LogBridge.LogErrorException(ex);
                return true;
            }

            throw;
        }
        catch (DeviceErrorException ex)
        {
            // Only E2002, raised by the read loop above, is logged and retried.
            if (ex.ErrorCode == ErrorCode.E2002)
            {
                LogBridge.LogErrorException(ex);
                return true;
            }

            throw;
        }
        catch (IOException ex)
        {
            // Every IOException is retried; all but the semaphore message are logged.
            if (ex.Message.Contains("semaphore is set"))
                return true;

            LogBridge.LogErrorException(ex);
            return true;
        }
        finally
        {
            // Runs on every exit, including retries.
            _timer.Stop();
        }
    }

    /// <summary>
    /// The protocol is chosen before base.Connect. A network device left in Error may reconnect;
    /// any other state besides Uninitialized throws. Every failure leaves the device Uninitialized
    /// with USB devices released; success resets timer and batch state and ends Initialized.
    /// </summary>
    public override void Connect()
    {
        SelectProtocol();

        base.Connect();
        try
        {
            if (GetSettings().IsNetworkDevice() && this.DeviceState == AcquisitionDeviceState.Error)
            {
                DeviceState = AcquisitionDeviceState.Uninitialized;
            }

            if (this.DeviceState != AcquisitionDeviceState.Uninitialized)
            {
                throw new ImproperDeviceStateException(this.DeviceState);
            }

            var eldedexSettings = GetSettings();
            // Sensel count times bytes per sensel, the unit DecodeFrames splits buffers by.
            _frameByteSize = GetSettings().DeviceSize.Capacity() * eldedexSettings.BytesPerSensel;
            _usbDevices = new UsbDeviceGroup(GetSettings());
            if (GetSettings().IsNetworkDevice())
                DiscoverNetworkDevices();
            else
                _usbDevices.OpenAllDevices();
        }
        catch (Exception ex)
        {
            // Every failure is surfaced as a EldedexException that carries a user message, after the
            // USB devices are released.
            var eldedexException = ex as EldedexException ?? new EldedexException(ErrorCode.E1000, ex.Message, ex);
            if (eldedexException.UserMessage == null)
            {
                eldedexException.UserMessage = new UserMessage(ErrorCode.E1000);
            }

            LogBridge.LogErrorWithException(eldedexException, "Outcoming the Connect() method.");
            DeviceState = AcquisitionDeviceState.Uninitialized;
            OnExceptionInDevice(eldedexException);
            _usbDevices.ReleaseDevices();
            throw eldedexException;
        }

        InitializeTimer();

        _batchIndex = 0L;

        _lastFrame = null;

        _accumulator = new FrameAccumulator(settings.DeviceSize, 0L);

        // For example 25 fps gives 400000 ticks per batch.
        _batchPeriodTicks = 1e7 / GetSettings().BatchModeFps;

        DeviceState = AcquisitionDeviceState.Initialized;
    }

    /// <summary>
    /// An existing instance of the right type is kept; only a change of device kind replaces it.
    /// </summary>
    private void SelectProtocol()
    {
        if (GetSettings().IsNetworkDevice())
        {
            if (!(_protocol is DefaultBaseComponent))
            {
                _protocol = new DefaultBaseComponent();
            }
        }
        else
        {
            if (!(_protocol is DefaultCalibration))
            {
                _protocol = new DefaultCalibration();
            }
        }
    }

    /// <summary>
    /// In SingleFrame mode the timer starts at Connect, so ReadUsbFrame timestamps count from then.
    /// </summary>
    private void InitializeTimer()
    {
        _timer = new PrecisionTimer();
        if (GetSettings().ReadingMode == EldedexReadingMode.SingleFrame)
        {
            _timer.Start();
            _startTime = DateTime.Now;
        }
    }

    /// <summary>
    /// _timer is null until the first Connect, hence the null-conditional.
    /// </summary>
    public void Disconnect()
    {
        Stop();
        _usbDevices.ReleaseDevices();
        _timer?.Stop();
        DeviceState = AcquisitionDeviceState.Uninitialized;
    }

    /// <summary>
    /// Requires Connect in SingleFrame mode. Any failure, including these checks, is reported,
    /// resets the state to Uninitialized and returns null, so Connect must be called again.
    /// </summary>
    public IDataFrame ReadOne()
    {
        try
        {
            if (DeviceState != AcquisitionDeviceState.Initialized)
            {
                throw new EldedexException("Please, first call Connect() method.");
            }

            if (GetSettings().ReadingMode != EldedexReadingMode.SingleFrame)
            {
                throw new EldedexException("Please, set the EldedexSettings.ReadingMode to EldedexReadingMode.SingleFrame before the call Connect() method.");
            }
            var result = GetLastFrame();
            return processFrame(result);
        }
        catch (Exception ex)
        {
            DeviceState = AcquisitionDeviceState.Uninitialized;
            this.OnExceptionInDevice(ex);
            return null;
        }
    }

    private IDataFrame GetLastFrame()
    {
        // One request is read before the last frame is taken. Last() throws when the plate sent
        // nothing; ReadOne catches this, returns null and resets the state to Uninitialized.
        if (GetSettings().IsNetworkDevice())
            ReadNetworkFrame();
        else
            ReadUsbFrame();
        var item = _internalFrameBuffer.Last();
        return item;
    }

    private void ReadUsbFrame()
    {
        var matrix = new byte[_usbDevices.GetTotalBufferedBytes()];
        var (failed, bytesRead) = _usbDevices.ReadFrames(matrix);
        if (failed)
            throw new DeviceErrorException(ErrorCode.E2002, _usbDevices.BuildErrorMessage(ErrorCode.E2002, new object[] { bytesRead }));

        // All frames from this single read get the same timestamp, because from equals to.
        var timeStamp = _startTime.AddMilliseconds(_timer.ElapsedMilliseconds).Ticks;
        DecodeFrames(matrix, bytesRead, timeStamp, timeStamp);
    }

    /// <summary>
    /// Streams until the first frame after the initial empty one has arrived.
    /// </summary>
    private void ReadNetworkFrame()
    {
        // A finished StreamNetwork clears the headers, so each call after the first rediscovers
        // devices.
        if (_deviceHeaders == null)
            DiscoverNetworkDevices();
        int count = _internalFrameBuffer.Count;
        // Started lets StreamNetwork's loops run; switching back to Initialized after the wait
        // ends them, and Join waits for the close requests.
        DeviceState = AcquisitionDeviceState.Started;
        var thread = new Thread(StreamNetwork) { IsBackground = true };
        thread.Start();
        // Waits up to 5 s for two new frames, the initial empty one and one real frame, or for the
        // thread to end.
        SpinWait.SpinUntil(() => _internalFrameBuffer.Count > count + 1 || !thread.IsAlive, 5000);
        DeviceState = AcquisitionDeviceState.Initialized;
        thread.Join();
        DeviceState = AcquisitionDeviceState.Initialized;
    }

    /// <summary>
    /// Adds two fixed entries after the base data.
    /// </summary>
    public override void GetObjectData(MxSerializationInfo info)
    {
        base.GetObjectData(info);
        info.AddValue("Design Profile", "TS_CC");
        info.AddValue("CcSensorDataAdapterDriver", string.Empty);
    }
}
