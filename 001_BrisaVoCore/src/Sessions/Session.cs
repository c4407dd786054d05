/*
 * Wraps one recording session: processed frame data, optional raw data, the device and a formula
 * pack, and exposes frame access, time lookup, range copy and removal, and naming over them. Every
 * constructor and AcceptStore first assigns Data and DataRaw, then the device, and calls
 * FormulaPack.Init(this) last, so the pack is initialised against a session whose data is already
 * in place. The store field is set only by the device constructor and AcceptStore, and
 * AcceptFrames depends on it. Data and DataRaw may be one shared object, which Remove accounts
 * for.
 */
using BrisaVo.Core.Formula;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using BrisaVo.Core.Masks;
using BrisaVo.Core.Models;
using BrisaVo.Core.Calibration;

namespace BrisaVo.Core.Sessions
{
    public class Session : ISession
    {
        /// <summary>
        /// Set only by the device constructor and AcceptStore; sessions built from data alone leave
        /// it null, so AcceptFrames must not be called on them.
        /// </summary>
        private ISessionStore _store;
        private string _name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int _id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ISessionData _data;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ISessionData _dataRaw;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IFormulaPack _formulaPack;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IEldedexDevice _device;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _pathToVideo;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _currentFrameNo;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isSaved;

        protected Session()
        {
            // Each instance gets a fresh id here, which Equals compares; copies made by Copy
            // therefore never equal their source.
            _id = ModelIdGenerator.Generate<Session>();
            _formulaPack = Di.Get<IFormulaPack>();
        }

        public Session(ISessionData data) : this()
        {
            Data = data;
            // Data in unknown units doubles as the raw data, so both properties reference one
            // object; for any other units DataRaw stays null.
            if (data.Units == BrisaVoDataUnits.Unknown)
            {
                DataRaw = data;
            }
            Device = data.Device;
            Name = data.Name;
            // Runs after data, device and name are assigned, so the pack sees a complete session.
            FormulaPack.Init(this);
        }

        public Session(ISessionData dataRaw, ISessionData dataProcessed) : this()
        {
            DataRaw = dataRaw;
            // With no processed data, Data and DataRaw are the same object.
            Data = dataProcessed ?? dataRaw;
            Device = Data.Device;
            Name = Data.Name;
            FormulaPack.Init(this);
        }
        
        public Session(IEldedexDevice device, ISessionStore store, string name) : this()
        {
            _store = store;
            Data = store.Data;
            DataRaw = store.DataRaw;
            Device = device;
            Name = name;
            FormulaPack.Init(this);
        }

        public int Id => _id;

        public ISessionData Data
        {
            get => _data;
            private set => _data = value;
        }

        public ISessionData DataRaw
        {
            get => _dataRaw;
            private set => _dataRaw = value;
        }

        /// <summary>
        /// The scale of the first frame stands for the whole session; with no frames it is 0.
        /// </summary>
        public double Scale => Data.FramesCount == 0 ? 0 : Data.GetFrame(0).Scale;

        public IFormulaPack FormulaPack => _formulaPack;

        public IEldedexDevice Device
        {
            get => _device;
            private set => _device = value;
        }

        public string PathToVideo
        {
            get => _pathToVideo;
            set => _pathToVideo = value;
        }

        public int CurrentFrameNo
        {
            get => _currentFrameNo;
            set => _currentFrameNo = value;
        }

        public bool IsSaved
        {
            get => _isSaved;
            set => _isSaved = value;
        }

        public int FramesCount => Data.FramesCount;

        public DrawnMaskCollection Masks => Data.Selections;

        public BrisaVoDataUnits DataUnits => Data.Units;

        public Size FrameSize => Data.FrameSize;

        public string Name
        {
            get => _name;
            // Routed through PrivateSetName so the name is also written into both data objects.
            set => PrivateSetName(value);
        }

        public double GetDurationInSec()
        {
            // Last time stamp minus first, so fewer than two frames give 0; stamps 10:00:00 and
            // 10:00:02.5 give 2.5 seconds.
            return (FramesCount < 2)
                ? 0
                : GetFrameInfo(FramesCount - 1).TimeStamp.Subtract(GetFrameInfo(0).TimeStamp).TotalSeconds;
        }

        /// <summary>
        /// Binary search on time stamps measured from the first frame. An exact match returns its
        /// index; otherwise it returns right when the range closes. With stamps 0, 1, 2, 3 s, a
        /// query of 1.5 returns 1 but a query of 2.5 returns 3, so a time between stamps can map to
        /// the neighbour on either side.
        /// </summary>
        public int FindFrameNoByTime(double timeInSessionSec)
        {
            if (Data is null || Data.FramesCount < 2)
            {
                return 0;
            }

            int left = 0, right = Data.FramesCount - 1;
            // Stamps are made relative to the first frame, so timeInSessionSec counts from the
            // session start.
            var firstTimeStamp = Data.GetFrameInfo(0).TimeStamp;
            while (left < right)
            {
                int middle = left + (right - left) / 2;
                var currSessionSec = (Data.GetFrameInfo(middle).TimeStamp - firstTimeStamp).TotalSeconds;
                if (currSessionSec > timeInSessionSec)
                {
                    right = middle - 1;
                }
                else if (currSessionSec < timeInSessionSec)
                {
                    left = middle + 1;
                }
                else
                {
                    return middle;
                }
            }

            return right;
        }

        public void AcceptStore(ISessionStore store)
        {
            _store = store;
            DataRaw = store.DataRaw;
            // A store without processed data falls back to its raw data, as the two-data
            // constructor does.
            Data = store.Data ?? DataRaw;
            // The device is taken from the store's data rather than kept from before; the name is
            // not reassigned.
            Device = Data.Device;
            FormulaPack.Init(this);
        }

        /// <summary>
        /// Текущий кадр
        /// </summary>
        public IDataFrame GetFrame()
        {
            var frame = Data.GetFrame(CurrentFrameNo);
            return frame;
        }

        public IList<IDataFrame> GetFrames(Range range)
        {
            var frames = Data.GetFrames(range);
            return frames;
        }

        public DateTime GetStartTime()
        {
            var time = GetFrameInfo(0).TimeStamp;
            return time;
        }

        public ISession Copy(Range range)
        {
            // Raw data may be absent, so it is copied only when present; the two-data constructor
            // then uses the copied processed data, or the raw copy if that is null.
            var rawDataCopy = DataRaw?.Copy(range);
            var dataCopy = Data.Copy(range);

            ISession session = new Session(rawDataCopy, dataCopy);
            return session;
        }

        private void PrivateSetName(string name)
        {
            // A null name becomes "Session", and the result is written into both data objects when
            // they exist.
            name = name ?? "Session";
            _name = name;
            if (Data != null)
            {
                Data.Name = name;
            }
            if (DataRaw != null)
            {
                DataRaw.Name = name;
            }
        }

        public void Remove(Range range)
        {
            Data.RemoveRange(range);
            // When Data and DataRaw are one object, the range has already been removed, so it is
            // not removed a second time.
            if (DataRaw != null && !ReferenceEquals(Data, DataRaw))
            {
                DataRaw.RemoveRange(range);
            }

            // Keeps the current frame inside the shortened session; removing every frame leaves it
            // at -1.
            if (CurrentFrameNo >= FramesCount)
            {
                CurrentFrameNo = FramesCount - 1;
            }
        }

        public ICalibrationComponent GetCalibrationComponent()
        {
            // Builds the calibration component from the calibration frames in the device settings.
            return CalibrationComponentFactory.Create(Device.Settings.Cal.GetCalFrames());
        }

        public void AcceptFrames(IEnumerable<IDataFrame> frames)
        {
            // New frames go into the store first, then the formulas are recalculated over the
            // updated data.
            _store.AcceptFrames(frames);
            FormulaPack.Calc();
        }

        public IDataFrame GetFrame(int index)
        {
            var frame = Data.GetFrame(index);
            return frame;
        }

        public IDataFrameInfo GetFrameInfo(int frameNumber)
        {
            IDataFrameInfo frame = Data.GetFrameInfo(frameNumber);
            return frame;
        }

        public bool Equals(ISession other)
        {
            // Two sessions are equal when they share an id and a frame count.
            var result = other != null && other.Id == Id && other.FramesCount == FramesCount;
            return result;
        }

        public override string ToString()
        {
            string result = $"Frames: {FramesCount:D}. FrameNo: {CurrentFrameNo:D}";
            return result;
        }
    }
}
