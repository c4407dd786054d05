/*
 * Holds a frame in zero-run-encoded form together with its size, gain, delay, gain-delay pair,
 * timestamp, scale, units and encoding version. It writes itself to and from MxSerializationInfo
 * under short keys. One constructor copies the metadata from a live frame. The protected one
 * rebuilds the object from stored values, so its key names must match those used in GetObjectData.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Zips
{
    [SerializationGuid("24C03B3F-AD04-4B05-97F1-DB18AA255040")]
    [SerializationVersion(1)]
    internal class ZippedFrame : IMxSerializable, IDataFrameInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly List<ushort> _data;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int _delay;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly GainDelay _gainDelay;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int _gainValue;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly System.Drawing.Size _size;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private BrisaVoDataUnits _units;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _scale;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime _timeStamp;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _zipVersion;

        /// <summary>
        /// Unlike the deserialization path, this copies GainDelay from the frame as given instead
        /// of rebuilding it from gain and delay.
        /// </summary>
        public ZippedFrame(IDataFrame frame, List<ushort> data)
        {
            _size = frame.Size;
            _gainValue = frame.Gain;
            _delay = frame.Delay;
            _gainDelay = frame.GainDelay;
            TimeStamp = frame.TimeStamp;
            Scale = frame.Scale;
            Units = frame.Units;
            // The list is kept by reference, not copied, so later changes to it by the caller show
            // up here.
            _data = data;
        }

        #region ISerializable Members

        protected ZippedFrame(MxSerializationInfo info)
        {
            _size = (System.Drawing.Size) info.GetValue("Size");

            ZipVersion = info.Get("zv", String.Empty);

            Scale = info.Get("scale", 1d);
            // Units are stored as an int and cast back to BrisaVoDataUnits here.
            Units = (BrisaVoDataUnits)info.Get("scale_units", 0);

            _delay = info.Get("d", 0);
            _gainValue = info.Get("gv", 0);
            // GainDelay is not stored; it is rebuilt from the Delay and Gain properties. Those
            // read _delay and _gainValue, so both must be assigned above this point, or both would
            // still be zero.
            _gainDelay = new GainDelay
                             {
                                 Delay = Delay,
                                 Gain = Gain
                             };

            TimeStamp = info.GetDateTime("t");
            _data = (List<ushort>) info.GetValue("data");
        }

        #endregion

        /// <summary>
        /// Returns the stored list itself, so changes made through it alter what GetObjectData
        /// writes.
        /// </summary>
        public List<System.UInt16> Data
        {
            get { return _data; }
        }

        public BrisaVoDataUnits Units
        {
            get { return _units; }
            set { _units = value; }
        }

        public double Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }

        #region IDataFrameInfo Members

        public DateTime TimeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; }
        }

        public int Delay
        {
            get { return _delay; }
        }

        public GainDelay GainDelay
        {
            get { return _gainDelay; }
        }

        public int Gain
        {
            get { return _gainValue; }
        }

        public System.Drawing.Size Size
        {
            get { return _size; }
        }

        #endregion

        public string ZipVersion
        {
            get { return _zipVersion; }
            set { _zipVersion = value; }
        }

        #region IMxSerializable Members

        public void GetObjectData(MxSerializationInfo info)
        {
            info.AddValue("Size", Size);
            info.AddValue("scale", Scale);
            info.AddValue("scale_units", (int)Units);
            info.AddValue("t", TimeStamp);
            info.AddValue("gv", Gain);
            info.AddValue("d", Delay);
            // The data list goes in as one value under the key data, and the protected constructor
            // casts it back to List<ushort>.
            info.AddValue("data", Data);
            info.AddValue("zv", ZipVersion);
        }

        #endregion
    }
}
