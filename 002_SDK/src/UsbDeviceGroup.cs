using System;
using System.Collections.Generic;
using System.Linq;
using BrisaVo.SDK.Configs;

/// <summary>
/// Treats one or several USB sensor units as a single source, interleaving their frames into one
/// shared buffer.
/// </summary>
internal sealed class UsbDeviceGroup
{
    private readonly List<BrisaVo.SDK.Devices.Usb.UsbDevice> _ports;
    private readonly List<string> _paths;
    private readonly BrisaVo.SDK.Devices.EldedexSettings _brisaVoconfig;

    public UsbDeviceGroup(BrisaVo.SDK.Devices.EldedexSettings settings)
    {
        _paths = new ConnectionAddressParser().ParsePortList(settings);
        _brisaVoconfig = settings;
        _ports = new List<BrisaVo.SDK.Devices.Usb.UsbDevice>();
        // Ports are created here but not opened; OpenAllDevices discards them and builds fresh,
        // opened ones.
        _ports.AddRange(_paths.Select(GetNewPort));
    }

    public bool HasMultipleDevices()
    {
        return _ports.Count > 1;
    }

    /// <summary>
    /// Returns the first port, or null when the port list is empty; the single-device accessors
    /// below rely on the null-conditional for that case.
    /// </summary>
    private BrisaVo.SDK.Devices.Usb.UsbDevice GetSinglePort()
    {
        return _ports.FirstOrDefault();
    }

    public string GetSerialNumber2()
    {
        return GetSinglePort()?.GetSerialNumber();
    }

    public string GetFirmwareVersion2()
    {
        return GetSinglePort()?.GetFirmwareVersion();
    }

    public BrisaVo.SDK.Api.IDeviceInfo GetDeviceInfo2()
    {
        return GetSinglePort()?.GetDeviceInfo();
    }

    public int GetTotalBytesToRead()
    {
        return _ports.Sum(x => x.BytesToRead);
    }

    public int GetTotalBufferedBytes()
    {
        return _ports.Sum(x => x.BufferedBytes);
    }

    public string GetSerialNumbers()
    {
        return string.Join(" + ", _ports.Select(x => x.GetSerialNumber()));
    }

    public bool AllDevicesReady()
    {
        return _ports.All(x => x.IsReady);
    }

    /// <summary>
    /// Existing ports are closed and dropped before reopening, so a repeated call never leaves two
    /// handles on one path.
    /// </summary>
    public void OpenAllDevices()
    {
        foreach (var item in _ports)
        {
            item.TryClose();
        }

        _ports.Clear();

        foreach (var path in _paths)
        {
            var device = new BrisaVo.SDK.Devices.Usb.UsbDevice(_brisaVoconfig, path);

            // Each device is told how many devices share the group before it is opened; the
            // remaining steps run in this order on every device before it joins the list.
            device.InitPort(_paths.Count);
            device.OpenWithTimeout(false);
            device.DebugBluetooth();
            device.InterruptStreaming();
            device.EnsureBufferEmpty();
            device.ApplySettingsAndCheck();
            device.UpdateDataPcbInfo();
            device.CheckCompatibility(true);
            device.SetFramesPerRequest(_brisaVoconfig.FramesPerRequest);

            _ports.Add(device);
        }
    }

    public bool AllDevicesMatch(bool enabled)
    {
        // The query is lazy and All stops at the first false, so devices after a failing one are
        // never asked for data.
        var datas = _ports.Select(port => port.RequestData(enabled));
        var allSucceded = datas.All(x => x);
        return allSucceded;
    }

    public void ReleaseDevices()
    {
        _ports.ForEach(port => port.TryClose());
    }

    public string BuildErrorMessage(BrisaVo.SDK.Exceptions.ErrorCode exceptionCode, object[] args)
    {
        if (exceptionCode == BrisaVo.SDK.Exceptions.ErrorCode.E2002)
        {
            // Reports buffered bytes over all ports but pending bytes only from the first port.
            var retryAndByteReads = string.Format("Data read retries: {0}", args[0]) +
                                    string.Format(", read: {0}K+{1}B", GetTotalBufferedBytes(),
                                        GetSinglePort().BytesToRead);
            return retryAndByteReads;
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns whether reading was cancelled and the number of items read; on cancel the buffer may
    /// hold data from only some of the devices.
    /// </summary>
    public (bool cancelled, int readCount) ReadFrames(byte[] data)
    {
        if (!HasMultipleDevices())
        {
            // With a single device the port data is copied straight in, so it must be at least as
            // long as the target buffer.
            GetSinglePort().RequestData();
            var (readCount, cancelReading, portData) = GetSinglePort().ReadData();
            if (cancelReading)
            {
                return (true, readCount);
            }

            Array.Copy(portData, data, data.Length);
            return (false, readCount);
        }

        var readCount2 = 0;

        // All devices are asked for data first and read afterwards, so they fill their buffers in
        // parallel rather than one after another.
        _ports.ForEach(port => port.RequestData(true));

        for (var i = 0; i < _ports.Count; i++)
        {
            var port = _ports[i];
            var (readCount3, cancelReading2, ports) = port.ReadData();

            if (cancelReading2)
            {
                // The count returned on cancel covers only the devices read before this one.
                return (true, readCount2);
            }

            CopyPortDataToSharedBuffer(data, port.bytesPerFrame, ports, i);
            readCount2 += readCount3;
        }

        return (false, readCount2);
    }

    /// <summary>
    /// Places this port's frames into slot portIndex of each interleaved group: frame i goes to
    /// portIndex*bytesPerFrame + i*bytesPerFrame*portCount.
    /// </summary>
    private void CopyPortDataToSharedBuffer(byte[] data, int bytesPerFrame, byte[] portData, int portIndex)
    {
        var framesPerRequest = _brisaVoconfig.FramesPerRequest;
        var totalPorts = _ports.Count;
        // Example: 2 ports of 100 bytes per frame give a 200-byte stride, so port 1's frame 3
        // lands at 100 + 3*200 = 700.
        var stride = bytesPerFrame*totalPorts;

        for (var i = 0; i < framesPerRequest; i++)
        {
            Buffer.BlockCopy(portData, i*bytesPerFrame, data, portIndex*bytesPerFrame + i*stride,
                bytesPerFrame);
        }
    }

    private BrisaVo.SDK.Devices.Usb.UsbDevice GetNewPort(string path)
    {
        return new BrisaVo.SDK.Devices.Usb.UsbDevice(_brisaVoconfig, path);
    }
}
