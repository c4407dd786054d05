/*
 * Keeps a session's frames in memory as a list, together with device metadata, selection masks and
 * serialization support. It is built from a frame size with a placeholder DeviceEmpty and empty
 * serial and firmware, from a live device that supplies serial, firmware, the calibration mask and
 * the loop size, or from MxSerializationInfo through BaseSessionDataSto. AddFrame enforces the
 * frame size, and in loop recording it drops the oldest frame so the count stays at the loop size.
 * All list access goes through _locker, and Units is resolved lazily from the first frame.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using BrisaVo.Core.Devices;
using BrisaVo.SDK;
using BrisaVo.Core.Masks;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Devices;
using BrisaVo.Core.Sessions;
using BrisaVo.Core.Extensions;
using BrisaVo.Core.Files.Stos;
using BrisaVo.SDK.Api;

namespace BrisaVo.Core.Models
{
    [SerializationVersion(1)]
    [SerializationGuid("1279EE78-AE37-411d-96F1-C8672A180655")]
    internal class SessionData : IMxSerializable, ISessionData
    {
        private BrisaVoDataUnits _units;

        private readonly List<IDataFrame> _frames;
        /// <summary>
        /// A value of 0 means the list grows without limit. It is set only when the device's player
        /// settings use RecordType.Loop.
        /// </summary>
        private readonly Int32 _loopSize;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _comments;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IEldedexDevice _device;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Size _frameSize;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string _sdkVersion;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string _firmwareVersion;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string _deviceSn;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DrawnMaskCollection _selections;

        private readonly object _locker = new object();

        public SessionData(Size frameSize, String name)
        {
            _sdkVersion = name ?? BrisaVoSdk.Version;
            _frameSize = frameSize;
            _frames = new List<IDataFrame>();

            // Selections always start with one full-frame mask at index 0. The device constructor
            // narrows that mask and appends further masks after it.
            Selections = new DrawnMaskCollection(DrawnMask.CreateFullFrameMask(FrameSize));

            _device = new DeviceEmpty(frameSize);
            _deviceSn = DataCts.Empty;
            _firmwareVersion = DataCts.Empty;
            _units = BrisaVoDataUnits.Unknown;

            Comments = String.Empty;
        }

        /// <summary>
        /// Chains to the size constructor so the frame list, the base mask and the defaults exist
        /// first. Serial, firmware and device then overwrite the placeholder values.
        /// </summary>
        public SessionData(IEldedexDevice device, String name, DrawnMaskCollection selections) : this(device.Settings.FrameSize, name)
        {
            _deviceSn = device.GetSerialNumber();
            _firmwareVersion = device.GetFirmwareVersion();
            _device = device;

            var selection = Device.Settings.Cal?.ActiveMask;
            if (selection != null)
            {
                // The base full-frame mask is combined through And with the calibration's active
                // mask, when the device has one.
                Selections[0].And(selection);
            }

            if (selections != null)
            {
                // The loop starts at 1, so the caller's index-0 mask is skipped because this
                // collection already has its own at index 0. For example, 3 incoming masks give 3
                // here: the local base mask plus incoming masks 1 and 2.
                for (int i = 1; i < selections.Count; i++)
                {
                    Selections.Add(selections[i]);
                }

            }


            var playerSettings = Device.SettingsPack.PlayerSettings;
            bool rndRecord = playerSettings.RecordType == RecordType.Loop;
            if (rndRecord)
            {
                // For example, with LoopSize 100 the list never holds more than 100 frames; see
                // AddFrame.
                _loopSize = Device.SettingsPack.PlayerSettings.LoopSize;
            }
        }

        /// <param name="info">Serialization info</param>
        protected SessionData(MxSerializationInfo info)
        {
            // This is the deserialization path. _loopSize stays 0, so loaded data is never
            // trimmed, and Name stays null until something sets it.
            var dataSto = BaseSessionDataSto.Create(info);

            _frameSize = dataSto.FrameSize;
            _units = dataSto.Units;
            _device = dataSto.Device;
            _selections = dataSto.Selections;
            _firmwareVersion = dataSto.FirmwareVersion;
            _deviceSn = dataSto.DeviceSn;
            _sdkVersion = dataSto.SdkVersion;
            _comments = dataSto.Comments;
            // Frames are read back as a Frame array, matching what GetObjectData writes under
            // "Data".
            _frames = new List<IDataFrame>((Frame[])info.GetValue("Data"));
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Comments
        {
            get { return _comments; }
            set { _comments = value; }
        }

        public IEldedexDevice Device
        {
            get { return _device; }
        }

        public IDeviceInfo DeviceInfo
        {
            get { return _device.GetDeviceInfo(); }
        }

        public Size FrameSize
        {
            get { return _frameSize; }
        }

        public string SdkVersion
        {
            get { return _sdkVersion; }
        }

        public String FirmwareVersion
        {
            get { return _firmwareVersion; }
        }

        public string DeviceSn
        {
            get { return _deviceSn; }
        }

        public BrisaVoDataUnits Units
        {
            get
            {
                // The units are cached once frames exist. With no frames they stay Unknown and are
                // checked again on the next read.
                if (_units == BrisaVoDataUnits.Unknown)
                {
                    lock (_locker)
                    {
                        if (_frames != null && _frames.Any())
                        {
                            _units = _frames[0].Units;
                        }
                    }
                }
                return _units;
            }
        }


        public Int32 FramesCount { get { return _frames.Count; } }

        public DrawnMaskCollection Selections
        {
            get { return _selections; }
            set { _selections = value; }
        }

        public virtual void GetObjectData(MxSerializationInfo info)
        {
            var dataSto = BaseSessionDataSto.Create(this);
            dataSto.Serialize(info);

            // Every frame must be a Frame, or Cast throws InvalidCastException while the array is
            // built.
            info.AddValue("Data", _frames.Cast<Frame>().ToArray());

        }

        public void AddFrame(IDataFrame frame)
        {
            // The size check runs before the lock. A mismatch throws EldedexException naming both
            // sizes and leaves the list unchanged.
            if (frame.Size != FrameSize)
            {
                throw new EldedexException(string.Format("FrameSize not equals to original => {0} : {1}", FrameSize, frame.Size));
            }
            lock (_locker)
            {
                _frames.Add(frame);
                if (_loopSize > 0)
                {
                    // For example, with a loop size of 3, adding a fourth frame removes index 0.
                    // The count stays 3, but every remaining frame's index shifts down by one.
                    if (_frames.Count > _loopSize)
                    {
                        _frames.RemoveAt(0);
                    }
                }
            }
        }

        public IDataFrame GetFrame(Int32 frameId)
        {
            // An index outside the list returns null instead of throwing. The range check is done
            // outside the lock.
            if (frameId < 0 || frameId >= _frames.Count)
            {
                return null;
            }
            lock (_locker)
            {
                return _frames[frameId];
            }
        }

        public IDataFrameInfo GetFrameInfo(Int32 frameId)
        {
            // Returns the full frame as its info, so no separate info object exists for this
            // storage.
            var result = GetFrame(frameId);
            return result;
        }

        public virtual void RemoveFrame(Int32 frameId)
        {
            if (frameId < 0 || frameId >= FramesCount)
            {
                return;
            }
            lock (_locker)
            {
                _frames.RemoveAt(frameId);
            }
        }

        public virtual void RemoveRange(Int32 beg, Int32 count)
        {
            // A count of zero or less does nothing. Other bad ranges are left to List.RemoveRange,
            // which throws.
            if (count <= 0)
            {
                return;
            }

            lock (_locker)
            {
                _frames.RemoveRange(beg, count);
            }
        }

        public void Clear()
        {
            lock (this._locker)
            {
                this._frames.Clear();
            }
        }


        public void ForAll(Action<IDataFrame> action)
        {
            lock (_locker)
            {
                // The action runs while the lock is held, so frame operations from other threads
                // wait until it finishes with every frame.
                _frames.ForEach(action);
            }
        }
    }
}
