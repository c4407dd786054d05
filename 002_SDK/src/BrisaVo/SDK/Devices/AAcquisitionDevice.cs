/*
 * Base class for devices that collect data frames on a background thread and hand them to callers
 * in batch mode. Connect creates the frame queues and initializes calibration. Once the device is
 * Initialized, start runs the subclass's acquireData on a new thread. getLast and getAll then
 * drain the user queue under a lock on it and pass each frame through thresholds, the transform
 * mask and cropping. Stop signals Stopping, waits briefly for the thread and returns the state to
 * Initialized.
 */
namespace BrisaVo.SDK.Devices
{
    using Calibration;
    using Exceptions;
    using Models;
    using Serialization;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;

    public abstract class AAcquisitionDevice : IMxSerializable
    {
        private Thread _collectionThread;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private AcquisitionDeviceState _state;

        private readonly ThresholdController _thresholdController = new ThresholdController();

        /// <summary>
        /// Both counters are reset to 0 at each start.
        /// </summary>
        protected int _totalFramesReceived;
        protected int _totalFramesToUser;
        /// <summary>
        /// Both queues stay null until Connect creates them, so calling getLast or getAll before
        /// Connect fails when it locks the null user queue.
        /// </summary>
        protected Queue<IDataFrame> _internalFrameBuffer;
        protected Queue<IDataFrame> _userFrameBuffer;
        protected DeviceSettings settings;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Exception _lastError;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string fileName;

        protected abstract void acquireData();

        public AAcquisitionDevice(DeviceSettings settings)
        {
            this.settings = settings;
        }

        protected AAcquisitionDevice(AAcquisitionDevice d)
        {
            // Settings come from CloneSettings on the source device; the file name is not carried
            // over.
            this.settings = (DeviceSettings)d.settings.CloneSettings();
        }

        protected AAcquisitionDevice(MxSerializationInfo info)
        {
            // The keys are nameof values and match the ones GetObjectData writes, so renaming the
            // field or the property changes the stored key and stops earlier data from being read.
            this.settings = (DeviceSettings)info.GetValue(nameof(settings));
            this.fileName = (string)info.GetValue(nameof(FileName));
        }

        public AcquisitionDeviceState DeviceState
        {
            get
            {
                return _state;
            }
            protected set
            {
                _state = value;
            }
        }

        public DeviceSettings Settings
        {
            get
            {
                var result = this.settings;
                return result;
            }
            set
            {
                this.settings = value;
            }
        }

        public virtual Exception LastError
        {
            get
            {
                return _lastError;
            }
            protected set
            {
                _lastError = value;
            }
        }

        public int start()
        {
            _totalFramesReceived = 0;
            _totalFramesToUser = 0;

            // Fails without throwing. It returns -1 and records an ImproperDeviceStateException in
            // LastError when the device is not Initialized or the reading mode is not Batch.
            if (DeviceState != AcquisitionDeviceState.Initialized ||
                this.Settings.ReadingMode != EldedexReadingMode.Batch)
            {
                LastError = new ImproperDeviceStateException(DeviceState);
                return -1;
            }

            _collectionThread = new Thread(this.acquireData)
            {
                Name = "Data Provider Thread",
                Priority = this.Settings.DevicePriority,
                IsBackground = true
            };

            // The state becomes Started before the thread starts, so acquireData sees Started from
            // its first step.
            DeviceState = AcquisitionDeviceState.Started;
            _collectionThread.Start();
            return 0;
        }

        public IDataFrame getLast()
        {
            ThrowExceptionIfBadState();

            IDataFrame result = null;
            // Any code that fills _userFrameBuffer must lock this same queue object, because these
            // readers drain it under that lock.
            lock (_userFrameBuffer)
            {
                if (_userFrameBuffer.Count > 0)
                {
                    // Only the newest frame is returned, and all older frames are discarded. An
                    // empty queue yields null, which processFrame passes through.
                    result = _userFrameBuffer.Last();
                    _userFrameBuffer.Clear();
                }
            }

            var processed = this.processFrame(result);
            return processed;
        }

        public IDataFrame[] getAll()
        {
            ThrowExceptionIfBadState();

            var result = new IDataFrame[0];
            lock (_userFrameBuffer)
            {
                if (_userFrameBuffer.Any())
                {
                    result = _userFrameBuffer.ToArray();
                    _userFrameBuffer.Clear();
                }
            }

            // Frames are processed after the lock is released, so the producer is not held up by
            // thresholding or cropping.
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = this.processFrame(result[i]);
            }

            return result;
        }

        private void ThrowExceptionIfBadState()
        {
            // An Error state with a recorded error rethrows that error. An Error state without one
            // falls through and fails the state check below.
            if (DeviceState == AcquisitionDeviceState.Error &&
                LastError != null)
            {
                throw LastError;
            }

            // Reading is allowed while Initialized as well as Started, so frames left in the queue
            // after Stop can still be read.
            if ((DeviceState != AcquisitionDeviceState.Started &&
                DeviceState != AcquisitionDeviceState.Initialized) ||
                this.Settings.ReadingMode != EldedexReadingMode.Batch)
            {
                throw new ImproperDeviceStateException(DeviceState);
            }
        }

        public void Stop()
        {
            // Error is kept during the wait so that concurrent reads still rethrow LastError; in
            // every case the state ends as Initialized.
            if (DeviceState != AcquisitionDeviceState.Error)
            {
                DeviceState = AcquisitionDeviceState.Stopping;
            }

            WaitForCollectionThread();
            // This is set even if the thread is still running after the wait.
            DeviceState = AcquisitionDeviceState.Initialized;
        }

        public virtual void Connect()
        {
            LastError = null;
            _internalFrameBuffer = new Queue<IDataFrame>(2000);
            _userFrameBuffer = new Queue<IDataFrame>(Settings.BatchModeBufferSize);
            this.settings.Cal?.Initialize();
        }

        /// <summary>
        /// Processes collected frame
        /// Applies thresholds and transform mask, does cut by size and location
        /// </summary>
        protected IDataFrame processFrame(IDataFrame f)
        {
            IDataFrame result;
            if (f == null)
            {
                result = null;
            }
            else
            {
                // Thresholds run only when the limits are narrower than the full 0 to 65535 range;
                // Min 0 with Max 65535 skips them. The return value is not used, so Apply is
                // called only for its effect on f.
                if (this.settings.MinRawValue > 0 ||
                    this.settings.MaxRawValue < UInt16.MaxValue)
                {
                    _thresholdController.Apply(f,
                        this.settings.MinRawValue,
                        this.settings.MaxRawValue);
                }

                // The order is fixed: thresholds act on the frame as received, then the mask is
                // applied, then the frame is cut to FrameSize at FrameLocation when FrameSize
                // differs from DeviceSize.
                if (this.settings.TransformMask != null)
                {
                    f = this.settings.TransformMask.Apply(f);
                }

                if (this.settings.DeviceSize != this.settings.FrameSize)
                {
                    f = new FrameOffsetter().ApplyOffsetAndCut(f,
                        this.settings.FrameLocation,
                        this.settings.FrameSize);
                }

                result = f;
            }

            return result;
        }

        private void WaitForCollectionThread()
        {
            // Polls up to 15 times at 100 ms, then joins for another 100 ms, so Stop waits at most
            // about 1.6 seconds. The thread is a background thread, so one that is still running
            // will not keep the process alive.
            const int waitMax = 15;
            int waitRemains = waitMax;
            if (_collectionThread == null)
            {
                return;
            }

            while (_collectionThread.IsAlive && waitRemains-- > 0)
            {
                Thread.Sleep(100);
            }

            _collectionThread.Join(100);
        }

        public virtual void GetObjectData(MxSerializationInfo info)
        {
            // Writes the Settings property under the "settings" key and FileName under "FileName",
            // the keys the serialization constructor reads.
            info.AddValue(nameof(settings), Settings);
            info.AddValue(nameof(FileName), FileName);
        }

        public override string ToString()
        {
            // Returns null when no file name has been set.
            string result = FileName;
            return result;
        }

        public string FileName { get => fileName; set => fileName = value; }
    }
}
