/*
 * Base of frame sources that read in batch mode on a background thread. Connect creates the queues
 * and clears the error, and start moves an Initialized source to Started and runs the subclass's
 * AcquireFrames on a new thread. getLast and GetAll then take frames out of BatchFrames and pass
 * them through ProcessFrame. Stop waits a bounded time for the thread and returns the source to
 * Initialized, so it can be started again. GetObjectData writes Settings and FileName, and the
 * serialization constructor reads the settings back.
 */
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
using BrisaVo.SDK.Tools;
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
    /// <summary>
    /// The copy gets its own settings through CloneSettings; queues, thread, state, error and file
    /// name are not carried over.
    /// </summary>
    protected FrameSourceBase(FrameSourceBase source)
    {
        settings = (DeviceSettings)(source.settings.CloneSettings());
    }
    protected FrameSourceBase(MxSerializationInfo info)
    {
        settings = (DeviceSettings)(info.GetValue(StringPool.GetString(-854589090)));
    }
    /// <summary>
    /// Both counters are reset to 0 by every start call, including one that is refused.
    /// </summary>
    protected int FrameCount;
    protected int DroppedCount;
    /// <summary>
    /// Both queues stay null until Connect runs. PendingFrames starts with room for 2000 frames,
    /// and BatchFrames with the configured batch buffer size.
    /// </summary>
    protected Queue<IDataFrame> PendingFrames;
    protected Queue<IDataFrame> BatchFrames;
    /// <summary>
    /// Null until the first start, which WaitForAcquisitionThread treats as nothing to wait for.
    /// </summary>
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
        // Starting needs an Initialized source in batch mode. Otherwise the error is stored in
        // LastError and -1 is returned instead of an exception.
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
        // The state becomes Started before the thread is started, so AcquireFrames does not begin
        // while the state still reads Initialized.
        SetDeviceState(AcquisitionDeviceState.Started);
        acquisitionThread.Start();
        return 0;
    }

    public IDataFrame getLast()
    {
        EnsureBatchReadable();
        IDataFrame frame = null;
        bool hasFrames;
        // Taking the newest frame and clearing the queue happen inside one lock on BatchFrames, so
        // older frames are dropped. An empty queue yields null, which ProcessFrame passes through.
        lock (BatchFrames)
        {
            hasFrames = BatchFrames.Count > 0;
            if (hasFrames)
            {

                frame = BatchFrames.Last();

                BatchFrames.Clear();
            }
        }

        // Processing runs after the lock is released, so it does not hold up other code locking
        // BatchFrames.
        IDataFrame result = ProcessFrame(frame);
        return result;
    }

    public IDataFrame[] GetAll()
    {
        EnsureBatchReadable();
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

        // Each slot gets the processed frame, which may be a different object after the transform
        // mask or the cut.
        for (int index = 0; index < frames.Length; index++)
        {
            frames[index] = ProcessFrame(frames[index]);
        }

        return frames;
    }

    private void EnsureBatchReadable()
    {
        // A source in the Error state rethrows its stored LastError before any state check.
        bool failed = DeviceState == AcquisitionDeviceState.Error && LastError != null;
        if (failed)
        {
            throw LastError;
        }

        // Because && binds tighter than ||, reading is refused when the state is neither Started
        // nor Initialized, or when the mode is not batch.
        bool notReadable = DeviceState != AcquisitionDeviceState.Started && DeviceState != AcquisitionDeviceState.Initialized || Settings.ReadingMode != ReadingMode.Batch;
        if (notReadable)
        {
            throw new ImproperDeviceStateException(DeviceState);
        }
    }

    public void Stop()
    {
        // Stopping is set only when the source is not in Error. Either way it ends Initialized,
        // which start requires.
        bool noError = !(DeviceState == AcquisitionDeviceState.Error);
        if (noError)
        {
            SetDeviceState(AcquisitionDeviceState.Stopping);
        }

        WaitForAcquisitionThread();
        SetDeviceState(AcquisitionDeviceState.Initialized);
    }

    public virtual void Connect()
    {
        SetLastError(null);
        PendingFrames = new Queue<IDataFrame>(2000);
        BatchFrames = new Queue<IDataFrame>(Settings.BatchModeBufferSize);
        // When Cal is null, no calibration is initialised.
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
            // Clipping runs only when the configured raw range is narrower than 0 to 65535. Values
            // under the lower bound are set to 0 by FrameClipper, not raised to the bound.
            bool clip = settings.MinRawValue > 0 || settings.MaxRawValue < 65535;
            if (clip)
            {
                clipper.ClipToRange(frame, settings.MinRawValue, settings.MaxRawValue);
            }

            bool hasMask = settings.TransformMask != null;
            if (hasMask)
            {
                frame = settings.TransformMask.Apply(frame);
            }

            // The steps run in order: clipping on the whole frame, then the transform mask, then
            // the cut to FrameSize at FrameLocation on whatever frame the mask returned.
            bool cut = settings.DeviceSize != settings.FrameSize;
            if (cut)
            {
                frame = new FrameOffsetter().ApplyOffsetAndCut(frame, settings.FrameLocation, settings.FrameSize);
            }

            result = frame;
        }

        return result;
    }

    private void WaitForAcquisitionThread()
    {
        // Waits for up to 15 polls of 100 ms plus a final Join of 100 ms, about 1.6 s in all. It
        // returns after that even if the thread is still alive.
        int attempts = 15;
        bool noThread = acquisitionThread == null;
        if (noThread)
        {
            return;
        }

        while (acquisitionThread.IsAlive && attempts-- > 0)
        {
            Thread.Sleep(100);
        }

        acquisitionThread.Join(100);
    }

    /// <summary>
    /// The settings key is the same StringPool entry that the serialization constructor reads.
    /// </summary>
    public virtual void GetObjectData(MxSerializationInfo info)
    {
        info.AddValue(StringPool.GetString(-854589090), Settings);
        info.AddValue(StringPool.GetString(-854586929), FileName);
    }

    /// <summary>
    /// Returns the file name, which stays null until FileName is set.
    /// </summary>
    public override string ToString()
    {
        string result = FileName;
        return result;
    }
}
