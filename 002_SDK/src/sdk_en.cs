using System;
using System.Collections.Generic;
using System.Linq;
using BrisaVo.SDK.Configs;

/// <summary>
/// Immutable snapshot of a device header built from its JSON description plus the address it came
/// from.
/// </summary>
internal struct DeviceHeader
{
    public readonly System.Net.IPAddress Address;
    public readonly string Signature;
    public readonly string Serial;
    public readonly string Firmware;
    public readonly DeviceHeader.PcbData2 PcbData;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly DeviceHeader.CoreState _core;

    public readonly byte TransformFlag;
    public readonly byte SensorCalFlag;
    public readonly byte BoxCalFlag;
    public readonly byte CompressionType;
    public readonly DeviceHeader.SensorGeometry Device;
    public readonly DeviceHeader.FrameRegion Frame;
    public readonly uint MaxPseudoPsi;
    public readonly float MaxPsi;

    /// <summary>
    /// Every field is copied from the deserialized JSON once; the struct exposes no way to change
    /// them afterwards.
    /// </summary>
    public DeviceHeader(System.Net.IPAddress ip, string json)
    {
        var deviceInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<DeviceHeaderJson>(json);
        Address = ip;
        Signature = deviceInfo.signature;
        Serial = deviceInfo.serial;
        Firmware = deviceInfo.firmware;
        PcbData = deviceInfo.data_pcb;
        _core = new CoreState(deviceInfo.core);
        TransformFlag = deviceInfo.transform_flag;
        SensorCalFlag = deviceInfo.sensorCal_flag;
        BoxCalFlag = deviceInfo.boxCal_flag;
        CompressionType = deviceInfo.compression_type;
        Device = deviceInfo.device;
        Frame = deviceInfo.frame;
        MaxPseudoPsi = deviceInfo.max_pseudo_psi;
        MaxPsi = deviceInfo.max_psi;
    }

    public string GetSerial()
    {
        var serialNumber = Serial;
        return serialNumber;
    }

    public string GetFirmware()
    {
        var firmware = Firmware;
        return firmware;
    }

    public DeviceHeader.CoreState GetCore()
    {
        return _core;
    }

    public byte GetTransformFlag()
    {
        var transformFlag = TransformFlag;
        return transformFlag;
    }

    public byte GetCompressionType()
    {
        var compressionType = CompressionType;
        return compressionType;
    }

    public struct CoreState
    {
        public byte Running { get; private set; }

        public byte Error { get; private set; }

        public CoreState(DeviceHeaderJson.CoreJson coreInfo)
        {
            Running = coreInfo.running;
            Error = coreInfo.error;
        }

        public override string ToString()
        {
            var core = string.Format("Core: Running: {0}, Error: {1}", Running, Error);
            // A Running value of zero is what adds the "Running now" suffix; any non-zero value
            // omits it.
            var isRunning = Running == 0;

            if (isRunning)
            {
                core += ", Running now";
            }

            var hmg = core + ", Core error: " + CoreErrors.GetName(Error);
            return hmg;
        }
    }

    public struct PcbData2
    {
        public string Model;
        public string status;
        public string Revision;
        public string delay;
        public string Channel;
        public string gain;
        public string Bias;
        public string Mode;
        public string Zone;
    }

    public struct SensorGeometry
    {
        public byte data_height;
        public byte data_width;
        public float phy_height;
        public float phy_width;
    }

    public struct FrameRegion
    {
        public byte location_x;
        public byte location_y;
        public byte height;
        public byte width;
    }
}

/// <summary>
/// Zeroes every frame cell whose mask entry is false, leaving cells under a true entry untouched.
/// </summary>
internal sealed class FrameMaskApplier
{
    /// <summary>
    /// A null mask leaves the frame unchanged; otherwise the mask array is indexed with the frame's
    /// width, so it must hold at least Width*Height entries in the same row-major layout.
    /// </summary>
    public void ApplyMask(BrisaVo.SDK.Models.IDataFrame frame, BrisaVo.SDK.Models.FrameMask mask)
    {
        if (mask == null)
        {
            return;
        }

        var array = frame.GetArray();
        var array2 = mask.GetArray();
        var width = frame.Width;
        var height = frame.Height;

        for (var i = 0; i < width; i++)
        {
            for (var j = 0; j < height; j++)
            {
                // Row-major index: cell (i, j) of a 4-wide frame sits at 4*j + i, so (1, 2) is
                // element 9.
                if (!array2[width*j + i])
                {
                    array[width*j + i] = 0;
                }
            }
        }
    }
}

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
        return ArrayHelper.FirstOrDefault(_ports);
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
            var msMie = new BrisaVo.SDK.Devices.Usb.UsbDevice(_brisaVoconfig, path);

            // Each device is told how many devices share the group before it is opened; the
            // remaining steps run in this order on every device before it joins the list.
            msMie.InitPort(_paths.Count);
            msMie.OpenWithTimeout(false);
            msMie.DebugBluetooth();
            msMie.InterruptStreaming();
            msMie.EnsureBufferEmpty();
            msMie.ApplySettingsAndCheck();
            msMie.UpdateDataPcbInfo();
            msMie.CheckCompatibility(true);
            msMie.SetFramesPerRequest(_brisaVoconfig.FramesPerRequest);

            _ports.Add(msMie);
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

/// <summary>
/// Builds a creep curve from calibration frames, normalised so the frame nearest the ideal time has
/// a value of 1.
/// </summary>
internal sealed class CreepCorrectionCalculator : CreepCalculatorBase
{
    private readonly CreepCalculator _creepCalculator;
    private readonly NearestFrameSelector _nearestFrameSelector;

    public CreepCorrectionCalculator()
    {
        _creepCalculator = new CreepCalculator();
        _nearestFrameSelector = new NearestFrameSelector();
    }

    public CreepMap ComputeCreepCurve(
        System.Collections.Generic.IList<BrisaVo.SDK.Calibration.ICalibrationFrame> calibrationFrames,
        BrisaVo.SDK.Configs.CreepConfig creepConfig)
    {
        var array = _creepCalculator.Accumulate(calibrationFrames, creepConfig);
        var nearestFrame = _nearestFrameSelector.SelectNearest(array, creepConfig.IdealTimeInSeconds);
        // Every point is divided by this average; a zero average over the active mask yields
        // infinite or NaN ratios.
        var idealValue = nearestFrame.ComputeAverage(creepConfig.ActiveMask, false);

        // Each point pairs frame time with its mask average relative to the ideal one; an average
        // of 90 against an ideal of 100 gives 0.9.
        var points = array
            .Select(x => new KeyValuePair<double, double>(x.Time,
                x.ComputeAverage(creepConfig.ActiveMask, false)/idealValue))
            .ToList();

        var interpolator = new LinearInterpolator(points);
        var sizeProvider = new ConstantSizeProvider(interpolator);
        CreepMap creep = sizeProvider;
        return creep;
    }
}

internal static class StringExtensions
{
    public static bool IsNullOrEmptyString(this string s)
    {
        var result = string.IsNullOrEmpty(s);
        return result;
    }

    public static bool IsNotNullOrEmptyString(this string s)
    {
        var result = !string.IsNullOrEmpty(s);
        return result;
    }
}

/// <summary>
/// Describes the four 16x16 sensor blocks and maps measuring modes to frame sizes and channel
/// counts.
/// </summary>
internal sealed class SensorLayout
{
    /// <summary>
    /// Blocks alternate between column 0 and column 16 while stepping down 16 rows each, spanning
    /// 32 columns by 64 rows.
    /// </summary>
    private readonly Dictionary<int, System.Drawing.Rectangle> _sectors = new Dictionary<int, System.Drawing.Rectangle>
    {
        {
            0,
            new System.Drawing.Rectangle(new System.Drawing.Point(0, 0), _sectorSize)
        },
        {
            1,
            new System.Drawing.Rectangle(new System.Drawing.Point(16, 16), _sectorSize)
        },
        {
            2,
            new System.Drawing.Rectangle(new System.Drawing.Point(0, 32), _sectorSize)
        },
        {
            3,
            new System.Drawing.Rectangle(new System.Drawing.Point(16, 48), _sectorSize)
        }
    };

    /// <summary>
    /// This static field is declared after the instance dictionary that reads it, which is fine
    /// because static initialisers run before any instance is built.
    /// </summary>
    private static readonly System.Drawing.Size _sectorSize = new System.Drawing.Size(16, 16);

    public System.Drawing.Size GetSizeForMode(BrisaVo.SDK.Devices.Mmode mode)
    {
        var getFrameTypeTable = MmodeSizeTables.GetExtendedModeSizes();

        if (!MmodeSizeTables.GetExtendedModeSizes().ContainsKey(mode))
        {
            throw new NotSupportedException(string.Format("Mode {0} is not supported", mode));
        }

        var size = getFrameTypeTable[mode];
        return size;
    }

    public List<System.Drawing.Point> GetBlockPoints(int sectorNumber)
    {
        var location = GetBlockLocation(sectorNumber);
        var list = new List<System.Drawing.Point>();

        for (var i = 0; i < _sectorSize.Width; i++)
        {
            for (var j = 0; j < _sectorSize.Height; j++)
            {
                list.Add(new System.Drawing.Point(i + location.X, j + location.Y));
            }
        }

        return list;
    }

    /// <summary>
    /// An explicit raw mode wins; otherwise the mode is found by matching only the contact area, so
    /// two modes of equal area resolve to whichever the table lists first.
    /// </summary>
    public BrisaVo.SDK.Devices.Mmode ResolveMode(int? rawMode, System.Drawing.Size contactSizeInSensors)
    {
        if (rawMode != null)
        {
            return (BrisaVo.SDK.Devices.Mmode) rawMode.Value;
        }

        var totalArea = contactSizeInSensors.Height*contactSizeInSensors.Width;

        foreach (var pair in MmodeSizeTables.GetModeSizes())
        {
            if (totalArea == AreaMath.GetArea(pair.Value))
            {
                return pair.Key;
            }
        }

        LogBridge.LogWarning(string.Format("contactSize = {0} - contact size can't be detected as a sum of 16x16-frames",
            totalArea));

        // Undefined is returned rather than thrown, so callers must check for it.
        return BrisaVo.SDK.Devices.Mmode.Undefined;
    }

    public System.Drawing.Point GetBlockLocation(int sectorNumber)
    {
        if (!_sectors.ContainsKey(sectorNumber))
        {
            throw new ArgumentException(string.Format("Not existing sector number passed: {0}", sectorNumber));
        }

        var rectangle = _sectors[sectorNumber];
        var location = rectangle.Location;
        return location;
    }

    public int GetChannelCount(BrisaVo.SDK.Devices.Mmode mode)
    {
        int result;
        switch (mode)
        {
            case BrisaVo.SDK.Devices.Mmode.M1:
            case BrisaVo.SDK.Devices.Mmode.M3:
            case BrisaVo.SDK.Devices.Mmode.M10:
            case BrisaVo.SDK.Devices.Mmode.M12:
                result = 1;
                break;
            case BrisaVo.SDK.Devices.Mmode.M0:
            case BrisaVo.SDK.Devices.Mmode.M2:
            case BrisaVo.SDK.Devices.Mmode.M9:
            case BrisaVo.SDK.Devices.Mmode.M11:
            case BrisaVo.SDK.Devices.Mmode.M23:
            case BrisaVo.SDK.Devices.Mmode.M24:
                result = 2;
                break;
            case BrisaVo.SDK.Devices.Mmode.M18:
            case BrisaVo.SDK.Devices.Mmode.M19:
            case BrisaVo.SDK.Devices.Mmode.M21:
            case BrisaVo.SDK.Devices.Mmode.M22:
                result = 4;
                break;
            default:
                throw new BrisaVo.SDK.Exceptions.EldedexException(
                    string.Format("Mode {0} is not supported by count of sectors determination", mode));
        }

        return result;
    }

    /// <summary>
    /// Throws InvalidOperationException when the point lies in no block.
    /// </summary>
    public int FindBlockIndex(BrisaVo.SDK.Tools.IPoint point)
    {
        var rect = _sectors.First(s => IsPointInRectangle(s.Value, point));
        var key = rect.Key;
        return key;
    }

    private bool IsPointInRectangle(System.Drawing.Rectangle rect, BrisaVo.SDK.Tools.IPoint point)
    {
        bool result;
        // Left and top edges are inclusive, right and bottom exclusive, so adjacent blocks never
        // both claim a point.
        if (rect.Location.X <= point.X && rect.Location.Y <= point.Y && rect.Right > point.X)
        {
            result = rect.Bottom > point.Y;
        }
        else
        {
            result = false;
        }

        var flag = result;
        return flag;
    }
}

/// <summary>
/// Runs calibration, masking, creep compensation and force calculation on a frame, then sets units
/// and clips to range.
/// </summary>
internal sealed class FrameProcessor : BrisaVo.SDK.Api.IFrameProcessor
{
    private readonly FrameCalibrator _frameCalibrator;
    private readonly FrameMaskApplier _maskApplier;
    private readonly BrisaVo.SDK.Calibration.Creep.Compensators.ICreepCompensator _calibrationCreep;
    private readonly BrisaVo.SDK.Devices.DeviceSettings _calibrationSetup;
    private readonly double _frameRate;
    private readonly double _temperature;
    private readonly FrameClipper _frameClipper;
    private readonly BrisaVo.SDK.Models.BrisaVoDataUnits _deviceDataType;

    public FrameProcessor(BrisaVo.SDK.Devices.DeviceSettings setup, double frameRate, double temperature)
    {
        _deviceDataType = new FrameTypeDetector().Detect(setup);
        _calibrationSetup = setup;
        _frameRate = frameRate;
        _temperature = temperature;
        _frameCalibrator = new FrameCalibrator();
        _maskApplier = new FrameMaskApplier();
        _frameClipper = new FrameClipper();
        var compensatorFactory = new CreepCompensatorFactory();
        // The compensator is built from setup?.Cal, but Process reads setup members directly, so a
        // null setup fails on the first frame.
        _calibrationCreep = compensatorFactory.CreateCompensator(setup?.Cal);
    }

    /// <summary>
    /// Modifies the frame in place; units and clipping are applied even when box calibration is
    /// off.
    /// </summary>
    public void Process(BrisaVo.SDK.Models.IDataFrame frame)
    {
        // Each stage depends on the one before: sensor calibration only runs after box calibration
        // and masking, and creep compensation comes before calibration.
        if (_calibrationSetup.UseBoxCalibration)
        {
            _frameCalibrator.ApplyCalibration(frame, _calibrationSetup);
            var cal = _calibrationSetup.Cal;
            if (cal != null)
            {
                _maskApplier.ApplyMask(frame, cal.ActiveMask);
                if (_calibrationSetup.UseSensorCalibration)
                {
                    if (_calibrationSetup.UseCreepCompensation)
                    {
                        _calibrationCreep.Compensate(frame);
                    }

                    // A frame the same size as the calibration is calibrated whole; any other size
                    // is calibrated at the configured frame location.
                    if (frame.Width == cal.Size.Width && frame.Height == cal.Size.Height)
                    {
                        cal.calibrate(frame);
                    }
                    else
                    {
                        cal.calibrate(frame, _calibrationSetup.FrameLocation);
                    }

                    if (_calibrationSetup.UseArea)
                    {
                        if (cal.AreaFrame != null)
                        {
                            cal.CalculateForce(frame, _calibrationSetup.FrameLocation);
                        }
                        else
                        {
                            // Without an area frame, every cell gets the same area: physical area
                            // divided by the cell count, e.g. 320 by 640 over a 32x64 grid gives
                            // 100 per cell.
                            cal.CalculateForce(frame, _calibrationSetup.FrameLocation,
                                (float) ((_calibrationSetup.DevicePhysSize.Width *
                                          _calibrationSetup.DevicePhysSize.Height)/
                                         _calibrationSetup.DeviceSize.Width)/
                                _calibrationSetup.DeviceSize.Height);
                        }
                    }
                }
            }
        }

        frame.Units = _deviceDataType;
        _frameClipper.ClipToRange(frame, _frameRate, _temperature);
    }

    /// <summary>
    /// Works on a clone so the caller's frame is left as it was.
    /// </summary>
    public BrisaVo.SDK.Models.IDataFrame ProcessNew(BrisaVo.SDK.Models.IDataFrame frame)
    {
        var dataFrame = frame.Clone();
        Process(dataFrame);
        var result = dataFrame;
        return result;
    }
}
