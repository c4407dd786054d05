using BrisaVo.SDK;
using BrisaVo.SDK.Serialization;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using BrisaVo.SDK.Models;
using System.Drawing;
using System.Linq;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Extensions;
using System.Net.Sockets;
using System.Net;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Calibration.Creep.Compensators;
using BrisaVo.SDK.Calibration.Sensor;
using System.IO;
using BrisaVo.SDK.Calibration.LineAdjustments;
using System.Net.NetworkInformation;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Tools.Csv;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

internal abstract class FrameSourceBase : IMxSerializable
{
    private readonly FrameClipper clipper = new FrameClipper();
    protected FrameSourceBase(DeviceSettings deviceSettings)
    {
        settings = deviceSettings;
    }
    protected FrameSourceBase(FrameSourceBase source)
    {
        // Settings are cloned so the copy and the source do not share one settings object.
        settings = (DeviceSettings)(source.settings.CloneSettings());
    }
    protected FrameSourceBase(MxSerializationInfo info)
    {
        settings = (DeviceSettings)(info.GetValue(StringPool.GetString(-854589090)));
    }
    protected int FrameCount;
    protected int DroppedCount;
    protected Queue<IDataFrame> PendingFrames;
    protected Queue<IDataFrame> BatchFrames;
    private Thread acquisitionThread;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private AcquisitionDeviceState deviceState;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string fileName;
    protected DeviceSettings settings;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Exception lastError;
    public AcquisitionDeviceState DeviceState { get { return deviceState; } }
    public void SetDeviceState(AcquisitionDeviceState state) { deviceState = state; }

    public string FileName
    {
        get { return fileName; }

        set { fileName = value; }
    }
    public DeviceSettings Settings
    {
        get { return settings; }

        set { settings = value; }
    }

    public virtual Exception LastError { get { return lastError; } }
    public virtual void SetLastError(Exception error) { lastError = error; }

    public int Start()
    {

        int result = start();
        return result;
    }

    public int start()
    {
        FrameCount = 0;
        DroppedCount = 0;
        // Start needs the Initialized state and batch mode. Otherwise it returns -1 and the reason
        // is left in LastError.
        bool notReady = DeviceState != AcquisitionDeviceState.Initialized || Settings.ReadingMode != ReadingMode.Batch;
        if (notReady)
        {
            SetLastError(new ImproperDeviceStateException(DeviceState));
            return -1;
        }

        acquisitionThread = new Thread(AcquireFrames)
        {

            Name = StringPool.GetString(-854589137), Priority = Settings.DevicePriority, IsBackground = true
        }
        ;
        // The state is set to Started before the thread starts, so the thread sees Started from
        // its first step.
        SetDeviceState(AcquisitionDeviceState.Started);
        acquisitionThread.Start();
        return 0;
    }

    public IDataFrame getLast()
    {
        EnsureBatchReadable();
        IDataFrame frame = null;
        bool hasFrames;
        lock (BatchFrames)
        {
            hasFrames = BatchFrames.Count > 0;
            if (hasFrames)
            {

                // Only the newest frame is returned and all older buffered frames are dropped.
                // Processing runs outside the lock so the acquisition thread is not held up.
                frame = BatchFrames.Last();

                BatchFrames.Clear();
            }
        }

        // When the buffer is empty, frame stays null and ProcessFrame returns null.
        IDataFrame result = ProcessFrame(frame);
        return result;
    }

    public IDataFrame[] GetAll()
    {
        EnsureBatchReadable();
        // When no frames are buffered, an empty array is returned, never null.
        IDataFrame[] frames = new IDataFrame[0];
        bool hasFrames;
        lock (BatchFrames)
        {
            hasFrames = BatchFrames.Any();
            if (hasFrames)
            {

                frames = BatchFrames.ToArray();

                BatchFrames.Clear();
            }
        }

        // Frames are processed after the lock is released, in queue order.
        for (int index = 0; index < frames.Length; index++)
        {
            frames[index] = ProcessFrame(frames[index]);
        }

        return frames;
    }

    private void EnsureBatchReadable()
    {
        // A stored acquisition error is rethrown before the state check, so callers see the real
        // cause.
        bool failed = DeviceState == AcquisitionDeviceState.Error && LastError != null;
        if (failed)
        {
            throw LastError;
        }

        // Reading is allowed while Started or Initialized, and only in batch mode.
        bool notReadable = DeviceState != AcquisitionDeviceState.Started && DeviceState != AcquisitionDeviceState.Initialized || Settings.ReadingMode != ReadingMode.Batch;
        if (notReadable)
        {
            throw new ImproperDeviceStateException(DeviceState);
        }
    }

    public void Stop()
    {
        // An Error state is not overwritten with Stopping, so the error stays visible until the
        // thread has been waited for.
        bool noError = !(DeviceState == AcquisitionDeviceState.Error);
        if (noError)
        {
            SetDeviceState(AcquisitionDeviceState.Stopping);
        }

        WaitForAcquisitionThread();
        // The state always ends up Initialized, even after an error or if the thread has not
        // ended.
        SetDeviceState(AcquisitionDeviceState.Initialized);
    }

    public virtual void Connect()
    {
        SetLastError(null);
        // Both queues are recreated, so frames from an earlier connection are dropped. The numbers
        // are only initial capacities.
        PendingFrames = new Queue<IDataFrame>(2000);
        BatchFrames = new Queue<IDataFrame>(Settings.BatchModeBufferSize);
        settings.Cal?.Initialize();
    }
    protected abstract void AcquireFrames();

    protected IDataFrame ProcessFrame(IDataFrame frame)
    {
        bool isNull = frame == null;
        IDataFrame result;
        if (isNull)
        {

            result = null;
        }

        else
        {
            // Clipping runs only when the configured range is narrower than the full 0..65535 raw
            // range.
            bool clip = settings.MinRawValue > 0 || settings.MaxRawValue < 65535;
            if (clip)
            {
                // The order is clip on raw values, then apply the mask, then crop to the frame
                // rectangle. Cropping relies on coordinates after the mask transform.
                clipper.ClipToRange(frame, settings.MinRawValue, settings.MaxRawValue);
            }

            bool hasMask = settings.TransformMask != null;
            if (hasMask)
            {
                frame = settings.TransformMask.Apply(frame);
            }

            bool cut = settings.DeviceSize != settings.FrameSize;
            if (cut)
            {
                // Cropping happens only when the frame size differs from the full device size.
                frame = new FrameOffsetter().ApplyOffsetAndCut(frame, settings.FrameLocation, settings.FrameSize);
            }

            result = frame;
        }

        return result;
    }

    private void WaitForAcquisitionThread()
    {
        int attempts = 15;
        bool noThread = acquisitionThread == null;
        if (noThread)
        {
            return;
        }

        // This waits at most about 15 x 100 ms, plus a final Join of 100 ms. A thread still
        // running after that is left running.
        while (acquisitionThread.IsAlive && attempts-- > 0)
        {
            Thread.Sleep(100);
        }

        acquisitionThread.Join(100);
    }

    public virtual void GetObjectData(MxSerializationInfo info)
    {
        info.AddValue(StringPool.GetString(-854589090), Settings);
        info.AddValue(StringPool.GetString(-854586929), FileName);
    }

    public override string ToString()
    {
        string result = FileName;
        return result;
    }
}

internal sealed class DeviceFactory : IDeviceFactory
{

    public DeviceFactory()
    {
    }

    public IDevice Create(MxSerializationInfo info)
    {
        IDevice device = new EldedexAcquisitionDevice(info);
        return device;
    }

    public IDevice Create(IDevice source)
    {
        EldedexAcquisitionDevice original = source as EldedexAcquisitionDevice;
        bool unsupported = !(original != null);
        if (unsupported)
        {
            // Copies are only supported for this device type.
            throw new InvalidOperationException(StringPool.GetString(-854587884));
        }

        IDevice device = new EldedexAcquisitionDevice(original);
        return device;
    }

    public IDevice CreateFromSettings(EldedexSettings eldedexSettings)
    {
        IDevice device = new EldedexAcquisitionDevice(eldedexSettings);
        return device;
    }
}

internal sealed class MxdFileLoader : IMxdFileLoader
{

    public MxdFileLoader()
    {
    }

    public IList<MxdFileSource> GetList(string directory)
    {
        bool missing = !Directory.Exists(directory);
        if (missing)
        {
            try
            {
                Directory.CreateDirectory(directory);
            }
            catch (Exception ex)
            {

                UserMessage message = new UserMessage(StringPool.GetString(-854582123) + directory);
                throw new EldedexException(message, ex);
            }
        }

        try
        {
            return (from path in Directory.GetFiles(directory, StringPool.GetString(-854584512))
                    select new MxdFileSource(path)).ToList();
        }
        catch (IOException ex)
        {

            UserMessage message = new UserMessage(StringPool.GetString(-854584484) + directory);
            throw new EldedexException(message, ex);
        }
    }

    private void LoadAll<T>(Action<T> onLoaded, Action<OperationResult> onError, string directory) where T : class, IDevice
    {
        OperationResult result = new OperationResult();
        foreach (MxdFileSource source in GetList(directory))
        {
            // Loading stops early once the shared result reports completion.
            bool completed = result.GetIsCompleted();
            if (completed)
            {
                break;
            }

            result.SetMessage(source.Name);
            try
            {
                T device = Load<T>(source);
                bool loaded = device != null;
                if (loaded)
                {
                    onLoaded(device);
                }

                else
                {
                    // A null load is reported as an error with no exception. The same
                    // OperationResult instance is passed for every error, each time with the
                    // message of the current file.
                    result.SetError(null);
                    onError(result);
                }
            }
            catch (Exception ex)
            {
                result.SetError(ex);
                onError(result);
            }
        }
    }

    public void LoadAllAndReport<T>(Action<T> onLoaded, string directory) where T : class, IDevice
    {

        List<OperationResult> errors = new List<OperationResult>();
        LoadAll<T>(delegate (T device)
        {

            onLoaded(device);
        }
        , delegate (OperationResult error) { errors.Add(error); }, directory);
        bool hasErrors = ArrayHelper.je(errors);
        if (hasErrors)
        {

            MessageBox.Show(StringPool.GetString(-854584528) + string.Join(StringPool.GetString(-854587168), (from error in errors select error.GetMessage()).ToArray()) + StringPool.GetString(-854589039), StringPool.GetString(-854584328));
        }
    }

    public T Load<T>(string path) where T : class, IDevice
    {

        T device = Load<T>(new MxdFileSource(path));
        return device;
    }

    public T Load<T>(MxdFileSource source) where T : class, IDevice
    {
        using (Stream stream = source.GetStream())
        {
            return LoadFromStream<T>(stream, source.Name);
        }
    }

    public T Load<T>(byte[] data, string name) where T : class, IDevice
    {
        try
        {
            using (MemoryStream stream = new MemoryStream(data))
            {

                return LoadFromStream<T>(stream, name);
            }
        }
        catch (Exception ex)
        {

            string format = StringPool.GetString(-854584330);
            // The length shown is null when no data was given, so formatting the message does not
            // throw.
            int? length = ((data == null) ? (int?)(null) : (int?)(data.Length));
            string message = string.Format(format, name, length);
            throw new Exception(message, ex);
        }
    }

    private T LoadFromStream<T>(Stream stream, string name) where T : class, IDevice
    {

        IMxSerializable value = new BinarySerializer().Deserialize(stream);
        // The cast throws when the stored object is not a T.
        T device = (T)(value);
        // The file name is not part of the serialized data and is set on each load.
        device.FileName = name;
        return device;
    }
}

internal static class NetworkDiscovery
{

    private static IPAddress FindLocalAddressInSubnet(IPAddress remoteAddress)
    {
        // Only IPv4 is compared. Any other family yields null.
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
                DeviceErrorException notResponding = new DeviceErrorException(new UserMessage(string.Format(StringPool.GetString(-854585202), endPoint.Address)));
                try
                {
                    // One request is sent and one reply read per endpoint. A reply that does not
                    // arrive within the receive timeout raises a SocketException.
                    bool sendFailed = !(client.Send(request, request.Length, endPoint) == request.Length);
                    if (sendFailed)
                    {
                        throw notResponding;
                    }
                    IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                    byte[] response = client.Receive(ref sender);
                    // The device address comes from the sender of the reply, not from the endpoint
                    // that was asked.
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

                    // The subnet check runs after the device is added. A failure still throws, and
                    // the whole list is lost.
                    bool notInSubnet = FindLocalAddressInSubnet(endPoint.Address) == null;
                    if (notInSubnet)
                    {
                        throw new DeviceErrorException(new UserMessage(string.Format(StringPool.GetString(-854583443), endPoint.Address)));
                    }
                }
                catch (SocketException)
                {

                    // Any socket error on any endpoint ends discovery. Devices found before it are
                    // not returned.
                    throw notResponding;
                }
            }

            return devices;
        }
    }
}

internal sealed class NullCreepCompensator : ICreepCompensator
{

    public NullCreepCompensator()
    {
    }

    public void Compensate(IDataFrame frame)
    {
    }
}

internal static class ListExtensions
{
    public static void ForEachItem<T>(this IList<T> list, Action<T> action)
    {
        foreach (T item in list)
        {

            action(item);
        }
    }

    public static bool IsNullOrEmpty<T>(this IList<T> list)
    {

        bool result = (list == null || !list.Any());
        return result;
    }

    public static bool HasItems<T>(this IList<T> list)
    {

        bool result = (list != null && list.Any());
        return result;
    }

    public static int FindIndex<T>(this T[] array, Predicate<T> match)
    {

        int index = 0;
        foreach (T item in array)
        {
            bool found = match(item);
            if (found)
            {
                return index;
            }

            index++;
        }

        // Returns -1 when nothing matches, which matches List<T>.FindIndex.
        return -1;
    }
}

internal sealed class NearestFrameSelector
{

    public NearestFrameSelector()
    {
    }

    public CalibrationFrameWrapper SelectNearest(IList<CalibrationFrameWrapper> frames, double noiseLevel)
    {
        double distance;
        // An empty list throws here. On equal distances the earlier frame wins, because only a
        // strictly smaller distance replaces it.
        CalibrationFrameWrapper nearest = frames.First();
        double smallest = double.MaxValue;
        foreach (CalibrationFrameWrapper frame in frames)
        {

            distance = Math.Abs(frame.GetNoiseLevel() - noiseLevel);
            bool closer = distance < smallest;
            if (closer)
            {

                smallest = distance;

                nearest = frame;
            }
        }

        return nearest;
    }
}

internal sealed class AxisRange
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double minValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double maxValue;

    public AxisRange()
    {
    }

    public double GetMinValue()
    {

        return minValue;
    }

    public void SetMinValue(double value)
    {

        minValue = value;
    }

    public double GetMaxValue()
    {

        return maxValue;
    }

    public void SetMaxValue(double value)
    {

        maxValue = value;
    }

    public override string ToString()
    {
        string result = string.Format(StringPool.GetString(-854588072), GetMinValue(), GetMaxValue());
        return result;
    }
}

internal sealed class ConstantSizeProvider : CreepMap
{
    private readonly CorrectionCurve curve;

    public ConstantSizeProvider(CorrectionCurve value)
    {
        curve = value;
    }

    public CorrectionCurve GetSize(int x, int y)
    {

        // Every pixel gets the same curve, whatever x and y are.
        CorrectionCurve result = curve;
        return result;
    }
}

internal sealed class FrameSmoother
{

    public FrameSmoother()
    {
    }

    public void SmoothMaskedPixels(FrameMask mask, IDataFrame frame)
    {

        ushort[] values = frame.GetArray();

        bool[] masked = mask.GetArray();

        int height = frame.Height;

        int width = frame.Width;

        for (int row = 0; row < height; row++)
        {
            for (int column = 0; column < width; column++)
            {
                int index = row * width + column;

                bool isMasked = masked[index];
                if (isMasked)
                {

                    int sum = 0;

                    int count = 0;

                    for (int y = row - 1; y <= row + 1; y++)
                    {
                        for (int x = column - 1; x <= column + 1; x++)
                        {
                            int neighbour = y * width + x;

                            // The bounds checks come first, so masked[neighbour] is never read for
                            // an index outside the frame. A neighbour only counts if it is
                            // unmasked. The centre pixel is masked, so it never counts.
                            bool usable = y >= 0 && x >= 0 && y < height && x < width && !masked[neighbour];
                            if (usable)
                            {

                                sum += values[neighbour];

                                count++;
                            }
                        }
                    }

                    // Adding 0.5 before the cast rounds to nearest. For neighbours 10, 11 and 12
                    // the result is 11.5, which becomes 11. Only masked pixels are written and
                    // only unmasked ones are read, so the order of the scan does not change the
                    // result.
                    values[index] = (ushort)((double)(sum) / (double)(count) + 0.5);
                }
            }
        }
    }
}

internal sealed class LineAdjuster : ILineAdjuster
{
    private readonly Dictionary<GainDelay, GainCompensator> compensators = new Dictionary<GainDelay, GainCompensator>();
    private List<int[]> lines;
    private TransformationMask lastMask;
    private GainProfileFactory profileFactory;
    private readonly SensorLayout layout;
    public LineAdjuster()
    {
        layout = new SensorLayout();
    }

    public void AdjustLine(IDataFrame frame, TransformationMask mask, Mmode mode)
    {

        GainCompensator compensator = GetCompensator(frame);

        // Without a compensator the frame is left untouched.
        bool noCompensator = compensator == null;
        if (noCompensator)
        {
            return;
        }

        List<int[]> lineIndices = GetLineIndices(frame.Size, mask, mode);
        lineIndices.ForEach(delegate (int[] line)
        {
            AdjustLinePixels(frame, line, compensator);
        }
        );
    }

    private List<int[]> GetLineIndices(Size size, TransformationMask mask, Mmode mode)
    {
        // The cache is rebuilt only when a different mask instance is passed or nothing is cached
        // yet. A new size or mode with the same mask reuses the old lines.
        bool rebuild = !ReferenceEquals(lastMask, mask) || lines == null;

        if (rebuild)
        {
            Dictionary<int, List<Point>> pointsByLine = new Dictionary<int, List<Point>>();
            lastMask = mask;

            Frame pattern = CreateLinePattern(size, mode);

            IDataFrame transformed;

            if (mask != null)
            {
                transformed = mask.Apply(pattern);
            }

            else
            {
                transformed = pattern;
            }

            // Grouping by the transformed value makes the lines follow wherever the mask moved
            // each pattern pixel.
            transformed.ForAll<ushort>(delegate (ushort value, Point point)
            {
                List<Point> points;
                if (!pointsByLine.TryGetValue(value, out points))
                {
                    points = new List<Point>();
                    pointsByLine.Add(value, points);
                }

                points.Add(point);
            }
            );

            // Each entry is one line: every pixel that carried the same pattern value after the
            // mask transform, as flat indices (Y*Width+X). Lines are ordered by pattern value, so
            // line 0 always holds the pixels whose value was 0.
            lines = (from pair in pointsByLine
                     orderby pair.Key
                     select pair.Value.Select(point => point.Y * size.Width + point.X).ToArray()).ToList();
        }

        return lines;
    }

    private Frame CreateLinePattern(Size size, Mmode mode)
    {

        ushort blockWidth = (ushort)(layout.GetSizeForMode(mode).Width);
        ushort[] values = new ushort[AreaMath.mt(size)];
        ushort value = 0;

        for (int index = 0; index < values.Length; index++)
        {
            values[index] = value;
            value++;
            bool blockEnd = value % blockWidth == 0;
            if (blockEnd)
            {
                // Inside each block the pattern counts 0 to blockWidth-1 and then restarts. Once
                // index reaches blockWidth*blockWidth it restarts at blockWidth instead of 0. With
                // blockWidth 4, pixels 0..15 hold 0,1,2,3 repeated. From about pixel 16 on, each
                // block holds 4,5,6,7, so later pixels fall into different line groups than the
                // first ones.
                value = index >= blockWidth * blockWidth ? blockWidth : (ushort)(0);
            }
        }

        Frame pattern = new Frame(size, values, DateTime.Now, GainDelay.Empty);
        return pattern;
    }

    private void AdjustLinePixels(IDataFrame frame, int[] line, GainCompensator compensator)
    {

        ushort[] values = frame.GetArray();
        double[] normalized = new double[line.Length];
        double total = 0;

        double scale = frame.Scale;
        for (int index = 0; index < line.Length; index++)
        {
            // Pixels are divided by the frame scale so the compensator works in scaled units. Its
            // result is multiplied back and clamped to the ushort range.
            double value = values[line[index]] / scale;

            normalized[index] = value;
            total += value;
        }

        for (int index = 0; index < line.Length; index++)
        {
            // Every pixel gets both its own value and the total of its whole line. The first loop
            // must therefore finish before any pixel is written back.
            ushort adjusted = NumericExtensions.ToClampedUInt16(compensator.kg(normalized[index], total) * scale);

            values[line[index]] = adjusted;
        }
    }

    private GainCompensator GetCompensator(IDataFrame frame)
    {

        GainDelay key = new GainDelay()
        {

            Gain = frame.Gain, Delay = frame.Delay
        };

        bool missing = !compensators.ContainsKey(key);
        if (missing)
        {
            // Compensators are cached per gain/delay pair, so each profile is built only once.
            // SetGainFactory must have run before the first pair that is not cached yet.
            GainCompensator compensator = profileFactory.CreateProfile(key);
            compensators.Add(key, compensator);
        }

        GainCompensator result = compensators[key];
        return result;
    }

    public void SetGainFactory(AdjustmentStore store)
    {

        profileFactory = new GainProfileFactory(store);
    }
}

internal sealed class BinarySerializer : IBinarySerializer
{
    private static readonly byte[] HeaderBytes = new byte[] {

        87, 119
    }
    ;

    public BinarySerializer()
    {
    }

    public void Serialize(Stream stream, object value)
    {

        // The header bytes go first, and Deserialize checks for them before reading the type.
        stream.Write(HeaderBytes, 0, HeaderBytes.Length);

        ValueWriter writer = SerializerFactory.CreateSerializerForValue(value, stream);
        writer.Serialize(value);
    }

    public IMxSerializable Deserialize(Stream stream)
    {

        byte[] header = new byte[2];

        int read = stream.Read(header, 0, header.Length);
        // Only the number of bytes read is compared, so a stream shorter than the header is
        // rejected.
        bool invalid = !(read == HeaderBytes.Length);
        if (invalid)
        {
            throw new EldedexException(new UserMessage(StringPool.GetString(-854578764)));
        }

        string typeName;
        SerializedType type = new StreamSerializer(stream).ReadSerializedType(out typeName);

        ValueWriter reader = SerializerFactory.CreateSerializer(type, stream);

        IMxSerializable result = (IMxSerializable)(reader.Deserialize());
        return result;
    }
}

internal sealed class SensorCalibrationSetFactory : ISensorCalibrationSetFactory
{

    public SensorCalibrationSetFactory()
    {
    }

    public ISensorCalibrationSet Create(ISensorCalibration calibration)
    {

        ISensorCalibrationSet set = calibration as ISensorCalibrationSet;
        bool isSet = set != null;

        ISensorCalibrationSet result;
        if (isSet)
        {
            result = set;
        }

        else
        {
            // A calibration that is already a set is returned as it is. Any other calibration is
            // wrapped.
            result = new SensorCalibrationSet(calibration);
        }
        return result;
    }
}

internal struct PropertyEntry : INamedValue
{
    private object value;
    private byte kind;
    private string name;

    /// <summary>
    /// Entries made without a kind get kind 0.
    /// </summary>
    internal PropertyEntry(string entryName, object entryValue) : this(entryName, entryValue, 0)
    {
    }

    internal PropertyEntry(string entryName, object entryValue, byte entryKind)
    {

        name = entryName;

        value = entryValue;

        kind = entryKind;
    }

    internal PropertyEntry(FieldInfo field, object owner) : this(field.Name, field.GetValue(owner))
    {
    }

    public string Name
    {
        get { return name; }

        set { name = value; }
    }

    public object Value
    {
        get { return value; }

        set { this.value = value; }
    }

    public Type ValueType
    {
        // With a null value the type is null, because there is no runtime type to read.
        get { return (value == null ? null : value.GetType()); }
    }

    public byte Kind
    {
        get { return kind; }
    }
}

internal sealed class FrameClipper
{

    public FrameClipper()
    {
    }

    public void ClipToRange(IDataFrame frame, double minValue, double maxValue)
    {

        ushort lower = (ushort)(minValue * (double)(frame.Scale));
        // The upper bound is capped at 65535 before the cast so it cannot wrap. With max 70000 and
        // scale 1 the upper bound is 65535.
        ushort upper = (double)(maxValue * (double)(frame.Scale)) <= ushort.MaxValue ? (ushort)(maxValue * (double)(frame.Scale)) : (ushort)(ushort.MaxValue);

        ushort[] values = frame.GetArray();

        for (int index = 0; index < values.Length; index++)
        {
            ushort value = values[index];

            bool below = value < lower;
            if (below)
            {

                // Values below the lower bound become 0, not the bound itself. Values above the
                // upper bound become the bound.
                values[index] = 0;
            }

            bool above = value > upper;
            if (above)
            {

                values[index] = upper;
            }
        }
    }
}

internal sealed class CsvHeaderMap
{
    private readonly Dictionary<string, int> columns;

    public CsvHeaderMap(Dictionary<string, int> columnIndices)
    {
        columns = columnIndices;
    }

    public static CsvHeaderMap FromCsvLine(string line)
    {

        string[] headers = new CsvParser().Parse(line);

        CsvHeaderMap map = FromHeaders(headers);
        return map;
    }

    public static CsvHeaderMap FromHeaders(string[] headers)
    {

        Dictionary<string, int> columnIndices = new Dictionary<string, int>();

        for (int index = 0; index < headers.Length; index++)
        {
            string header = headers[index];

            bool named = !String.IsNullOrWhiteSpace(header);
            if (named)
            {

                // Names are stored upper-cased, so lookups ignore case. A repeated header name
                // throws from Add. Blank headers are skipped but keep their column positions.
                columnIndices.Add(header.ToUpper(), index);
            }
        }

        CsvHeaderMap map = new CsvHeaderMap(columnIndices);
        return map;
    }

    public int GetColumnIndex(string name)
    {

        int index;
        bool found = columns.TryGetValue(name.ToUpper(), out index);

        int result;
        if (found)
        {
            result = index;
        }

        else
        {
            // An unknown name gives -1, not an exception.
            result = -1;
        }
        return result;
    }

    public void RenameColumn(string oldName, string newName)
    {

        oldName = oldName.ToUpper();

        // Renaming a missing column does nothing.
        if (!columns.ContainsKey(oldName))
        {
            return;
        }

        newName = newName.ToUpper();

        // Add runs before Remove. If newName already exists, Add throws and the old entry stays
        // intact.
        columns.Add(newName, columns[oldName]);

        columns.Remove(oldName);
    }
}
