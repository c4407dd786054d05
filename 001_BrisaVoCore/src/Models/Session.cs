/*
 * Wraps one recorded session. It holds the processed frame data, an optional raw-unit copy of that
 * data, the device and a name, and it forwards incoming frames to a session store. Data and
 * DataRaw come either from a single ISessionData or from an ISessionStore, given to a constructor
 * or later to AcceptStore. The name is set after the data because setting it writes the name into
 * both data objects. Reads go to Data, while AcceptFrame and AcceptFrames go to the store, so
 * those two calls need a store to have been supplied.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using BrisaVo.Core.Devices;
using BrisaVo.Core.Files;
using BrisaVo.Core.Masks;
using BrisaVo.Core.Sessions;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.SDK;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Zips;
using BrisaVo.SDK.Devices;

namespace BrisaVo.Core.Models
{
    internal class Session : ISession, ISessionStore
    {
        /// <summary>
        /// Set only by the store constructor and by AcceptStore. A Session built from ISessionData
        /// alone has no store until AcceptStore is called.
        /// </summary>
        private ISessionStore _store;

        private String _name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Int32 _id;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ISessionData _data;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ISessionData _dataRaw;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IEldedexDevice _device;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _videoFilePath;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _currentPosition;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isSaved;


        //////////////////////////////////////////////////////////////////////////

        protected Session()
        {
            // Every public constructor chains here, so each instance gets its id from
            // ModelIdGenerator for the Session type.
            _id = ModelIdGenerator.Generate<Session>();
        }

        public Session(ISessionData data) : this()
        {
            SetData(data);

            // When the data is already in Raw units, the same object is used as DataRaw, so Data
            // and DataRaw are one reference. RemoveRange checks for this so it does not cut the
            // same list twice.
            if (data.Units == BrisaVoDataUnits.Raw)
            {
                SetRawData(data);
            }

            // The name is set last because SetName copies it into Data and DataRaw, which must
            // already be assigned.
            SetDevice(data.Device);
            SetName(data.Name);
        }

        public Session(IEldedexDevice device, ISessionStore store, String name) : this()
        {
            _store = store;
            SetData(store.Data);
            SetRawData(store.DataRaw);
            SetDevice(device);
            SetName(name);
        }

        //////////////////////////////////////////////////////////////////////////

        public Int32 Id
        {
            get { return _id; }
        }

        public ISessionData Data
        {
            get { return _data; }
        }

        private void SetData(ISessionData data)
        {
            _data = data;
        }

        public ISessionData DataRaw
        {
            get { return _dataRaw; }
        }

        private void SetRawData(ISessionData value)
        {
            _dataRaw = value;
        }

        private void SetDevice(IEldedexDevice value)
        {
            _device = value;
        }

        public IEldedexDevice Device
        {
            get { return _device; }
        }

        public String VideoFilePath
        {
            get { return _videoFilePath; }
            set { _videoFilePath = value; }
        }

        public Int32 CurrentPosition
        {
            get { return _currentPosition; }
            set { _currentPosition = value; }
        }

        public Boolean IsSaved
        {
            get { return _isSaved; }
            set { _isSaved = value; }
        }

        public Int32 FramesCount
        {
            // Returns 0 while no data is attached, so callers can size loops without a null check.
            get { return Data?.FramesCount ?? 0; }
        }

        public String Name
        {
            get { return _name; }
            set { SetName(value); }
        }

        //////////////////////////////////////////////////////////////////////////

        public void AcceptStore(ISessionStore store)
        {
            _store = store;
            SetData(store.Data);
            SetRawData(store.DataRaw);

            // The device is taken from the raw data when it exists and from the processed data
            // otherwise. It becomes null when the store supplies neither.
            var data = DataRaw ?? Data;
            SetDevice(data?.Device);
        }

        public IDataFrame GetFrame()
        {
            // Reads the frame at CurrentPosition. The position is not range-checked here, so the
            // outcome depends on Data: SessionData returns null for a bad index, while
            // ZippedSessionData lets the list indexer throw.
            var result = Data.GetFrame(CurrentPosition);
            return result;
        }

        private void SetName(String value)
        {
            // A null name is replaced by DataCts.Empty, so _name and both data names are never
            // null after this.
            value = value ?? DataCts.Empty;
            _name = value;

            if (Data != null)
            {
                Data.Name = value;
            }

            if (DataRaw != null)
            {
                DataRaw.Name = value;
            }
        }

        public void RemoveRange(Int32 beg, Int32 count)
        {
            Data.RemoveRange(beg, count);
            // When DataRaw is a separate copy, the same range is cut from it so frame indices stay
            // aligned.
            if (DataRaw != null && !ReferenceEquals(DataRaw, Data))
            {
                DataRaw.RemoveRange(beg, count);
            }
        }

        public void AcceptFrames(IEnumerable<IDataFrame> frames)
        {
            // Frames go to the store only, and Data is not touched here, so they show up through
            // Data only as far as the store's data reflects them.
            _store.AcceptFrames(frames);
        }

        public void AcceptFrame(IDataFrame frame)
        {
            _store.AcceptFrame(frame);
        }

        public IDataFrame GetFrame(int frameId)
        {
            var frame = Data.GetFrame(frameId);
            return frame;
        }
    }
}
