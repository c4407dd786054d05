/*
 * Implements the same session-data contract as the list-based variant, but stores every frame
 * compressed. AddFrame compresses through FrameZipper, GetFrame decompresses on every call, and
 * GetFrameInfo returns the stored compressed frame without decompressing it. The default
 * constructor sets the id, the zipper and empty metadata, and both the device and serialization
 * constructors chain to it. The list is guarded by _locker, with compression work done outside the
 * lock, and loop recording trims the oldest frame in the same way.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using BrisaVo.Core.Devices;
using BrisaVo.SDK;
using BrisaVo.SDK.Exceptions;
using BrisaVo.Core.Masks;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Zips;
using BrisaVo.SDK.Devices;
using BrisaVo.Core.Sessions;
using BrisaVo.Core.Extensions;
using BrisaVo.Core.Files.Stos;
using BrisaVo.SDK.Api;

namespace BrisaVo.Core.Models
{
    [SerializationVersion(1)]
    [SerializationGuid("0C9B661C-30D9-4471-B4EA-51BEF74701D6")]
    internal class ZippedSessionData : ISessionData, IMxSerializable
    {
        private readonly List<ZippedFrame> _frames;
        private readonly FrameZipper _unZipper;
        private BrisaVoDataUnits _units;
        /// <summary>
        /// A value of 0 means no limit. It is set only for RecordType.Loop devices, so deserialized
        /// data stays at 0.
        /// </summary>
        private readonly int _loopSize;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly IEldedexDevice _device;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private String _comments;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Size _frameSize;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly DrawnMaskCollection _selections;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int _id;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string _sdkVersion;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string _firmwareVersion;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string _deviceSn;

        private readonly object _locker = new object();

        protected ZippedSessionData()
        {
            _id = ModelIdGenerator.Generate<SessionData>();
            // The zipper is created here so the serialization constructor, which chains to this
            // one, can decompress loaded frames.
            _unZipper = new FrameZipper();
            _sdkVersion = BrisaVoSdk.Version;
            _deviceSn = DataCts.Empty;
            _firmwareVersion = DataCts.Empty;

            Comments = String.Empty;
            _units = BrisaVoDataUnits.Unknown;
        }

        /// <param name="info">Serialization info</param>
        protected ZippedSessionData(MxSerializationInfo info) : this()
        {
            // Metadata comes from BaseSessionDataSto, and the frames come back as the ZippedFrame
            // array that GetObjectData writes under "Data".
            var dataSto = BaseSessionDataSto.Create(info);

            _frameSize = dataSto.FrameSize;
            _units = dataSto.Units;
            _device = dataSto.Device;
            _selections = dataSto.Selections;
            _firmwareVersion = dataSto.FirmwareVersion;
            _deviceSn = dataSto.DeviceSn;
            _sdkVersion = dataSto.SdkVersion;
            _comments = dataSto.Comments;
            _frames = new List<ZippedFrame>((ZippedFrame[])info.GetValue("Data"));
        }

        public ZippedSessionData(IEldedexDevice device, String name, DrawnMaskCollection selections) : this()
        {
            _sdkVersion = name;

            _frameSize = device.Settings.FrameSize;
            _frames = new List<ZippedFrame>();
            // Index 0 always holds the full-frame mask, which is then narrowed by the
            // calibration's active mask when present.
            _selections = new DrawnMaskCollection(DrawnMask.CreateFullFrameMask(FrameSize));

            _device = device;

            var selection = Device.Settings.Cal?.ActiveMask;
            if (selection != null)
            {
                _selections[0].And(selection);
            }

            _deviceSn = device.GetSerialNumber();
            _firmwareVersion = device.GetFirmwareVersion();

            var playerSettings = device.SettingsPack.PlayerSettings;
            var rndRecord = playerSettings.RecordType == RecordType.Loop;
            if (rndRecord)
            {
                // For example, with LoopSize 50 at most 50 compressed frames are kept.
                _loopSize = device.SettingsPack.PlayerSettings.LoopSize;
            }

            if (selections != null)
            {
                // The loop starts at 1 because index 0 is this collection's own base mask. Three
                // incoming masks therefore yield the base mask plus incoming masks 1 and 2.
                for (int i = 1; i < selections.Count; i++)
                {
                    _selections.Add(selections[i]);
                }
            }
        }

        ////////////////////////////////////////////////////////////////////////////

        public BrisaVoDataUnits Units
        {
            get
            {
                if (_units == BrisaVoDataUnits.Unknown)
                {
                    lock (_locker)
                    {
                        if (_frames != null && _frames.Any())
                        {
                            // Units are read from the first compressed frame, so no decompression
                            // is needed to resolve them.
                            _units = _frames[0].Units;
                        }
                    }
                }
                return _units;
            }
        }

        public int FramesCount { get { return _frames.Count; } }

        public IEldedexDevice Device
        {
            get { return _device; }
        }

        public IDeviceInfo DeviceInfo
        {
            get { return _device.GetDeviceInfo(); }
        }

        public String Comments
        {
            get { return _comments; }
            set { _comments = value; }
        }

        public Size FrameSize
        {
            get { return _frameSize; }
        }

        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public DrawnMaskCollection Selections
        {
            get { return _selections; }
        }

        public int Id
        {
            get { return _id; }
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

        ////////////////////////////////////////////////////////////////////////////

        public IDataFrame GetFrame(Int32 frameId)
        {
            ZippedFrame zippedFrame;
            lock (_locker)
            {
                // No range check is done, so a bad index throws from the list indexer instead of
                // returning null.
                zippedFrame = _frames[frameId];
            }

            // Decompression runs outside the lock, so a slow decompression does not hold up
            // writers or other readers.
            var result = _unZipper.UnZip(zippedFrame);
            return result;
        }

        public IDataFrameInfo GetFrameInfo(Int32 frameId)
        {
            lock (_locker)
            {
                // The compressed frame itself serves as the info, so metadata is available without
                // decompressing.
                return _frames[frameId];
            }
        }

        public void AddFrame(IDataFrame frame)
        {
            if (frame.Size != FrameSize)
            {
                throw new EldedexException(
                    string.Format("FrameSize not equals to original => {0} : {1}", this.FrameSize, frame.Size));
            }

            // Compression happens before the lock, so only the list update is serialized between
            // threads.
            var zipFrame = _unZipper.Zip(frame);

            lock (_locker)
            {
                _frames.Add(zipFrame);
                if (_loopSize > 0)
                {
                    // For example, with a loop size of 3, adding a fourth frame removes the
                    // oldest. The count stays 3 and all indices shift down by one.
                    if (_frames.Count > _loopSize)
                    {
                        _frames.RemoveAt(0);
                    }
                }
            }
        }

        public virtual void RemoveFrame(Int32 frameId)
        {
            // An out-of-range index is ignored here, unlike in GetFrame.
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
            // A count of zero or less does nothing. Other bad ranges throw from List.RemoveRange.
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
            lock (_locker)
            {
                _frames.Clear();
            }
        }

        ////////////////////////////////////////////////////////////////////////////

        public void GetObjectData(MxSerializationInfo info)
        {
            var dataSto = BaseSessionDataSto.Create(this);
            dataSto.Serialize(info);
            // Frames are written still compressed, matching the ZippedFrame array cast in the
            // serialization constructor.
            info.AddValue("Data", _frames.ToArray());
        }

    }
}
