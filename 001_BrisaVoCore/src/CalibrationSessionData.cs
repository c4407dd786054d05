/*
 * Presents an ISensorCalibration as read-only session data, so calibration frames can be shown
 * like recorded frames. The constructor builds an empty device from the calibration size and seeds
 * the mask collection. It then adds heal, active and per-sensor masks and filters the frames by
 * the type of the first calibration frame. The visible frame list is a filtered copy that
 * FilterFrames rebuilds, and GetFrame indices refer to it. Every method that would add or remove
 * frames throws InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BrisaVo.Core.Devices;
using BrisaVo.Core.Files;
using BrisaVo.Core.Masks;
using BrisaVo.Core.Models;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Calibration.Sensor;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Devices;
using BrisaVo.Core.Sessions;
using BrisaVo.SDK.Api;

namespace BrisaVo.Core
{
    /// <summary>
    /// A class for objects that holds plot data.
    /// </summary>
    internal class CalibrationSessionData : ISessionData
    {
        #region Fields

        private readonly IEldedexDevice _device;
        
        /// <summary>
        /// Holds the filtered subset of the calibration's frames, which FilterFrames replaces as a
        /// whole.
        /// </summary>
        private readonly List<ICalibrationFrame> _frames = new List<ICalibrationFrame>();
        
        private string _comments;
        
        private string _name;
        
        private readonly string _deviceSn;
        
        private readonly string _firmwareVersion;
        
        private readonly string _sdkVersion;
        
        private readonly DrawnMaskCollection _selections;

        private CalibrationFrameType _filterFrameType;

        private readonly ISensorCalibration _cal;

        #endregion

        #region Constructors

        public CalibrationSessionData(ISensorCalibration cal)
        {
            _cal = cal;
            _device = new DeviceEmpty(cal.Size);
            
            // No device serial or firmware is known, so both fields hold the UNKNOWN_SN constant.
            _deviceSn = FirmwareConfig.UNKNOWN_SN;
            
            _firmwareVersion = FirmwareConfig.UNKNOWN_SN;

            _sdkVersion = Config.App.BuildVersion;

            // Must exist before SetCalibration runs, because SetMasks edits it; it starts with a
            // mask covering the whole frame.
            _selections = new DrawnMaskCollection(DrawnMask.CreateFullFrameMask(FrameSize));
            
            // First() throws if the calibration has no frames, and the initial filter is the first
            // frame's type rather than ANY.
            SetCalibration(cal, _cal.GetCalFrames().First().Type);
        }

        #endregion

        #region ISessionData

        public BrisaVoDataUnits Units
        {
            // When the filter leaves no frames, PSI is reported.
            get { return _frames.Any() ? _frames.First().Units : BrisaVoDataUnits.POUNDS_PER_SQUARE_INCH; }
        }

        public int FramesCount
        {
            get { return _frames.Count; }
        }

        public IEldedexDevice Device
        {
            get { return _device; }
        }

        public IDeviceInfo DeviceInfo
        {
            get { return _device.GetDeviceInfo(); }
        }

        public string Comments
        {
            get { return _comments; }
            set { _comments = value; }
        }

        public Size FrameSize
        {
            get { return _cal.Size; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string SdkVersion
        {
            get { return _sdkVersion; }
        }

        public string DeviceSn
        {
            get { return _deviceSn; }
        }

        public string FirmwareVersion
        {
            get { return _firmwareVersion; }
        }

        public DrawnMaskCollection Selections
        {
            get { return _selections; }
        }

        public CalibrationFrameType FilterFrameType
        {
            get { return _filterFrameType; }
        }

        private void SetFilterFrameType(CalibrationFrameType filterFrameType)
        {
            _filterFrameType = filterFrameType;
        }

        #endregion
        
        #region ICalibrationRecordSource

        public ISensorCalibration Cal
        {
            get { return _cal; }
        }

        private void SetCalibration(ISensorCalibration cal, CalibrationFrameType filterFrameType)
        {
            SetMasks(cal);
            
            FilterFrames(filterFrameType);
        }
        
        private void SetMasks(ISensorCalibration source)
        {
            // Any heal and active masks from earlier are removed by name first, so a later call
            // replaces them rather than adding duplicates.
            _selections.Remove(_selections.GetByName(DrawnMask.HEAL_MASK));
            
            _selections.Remove(_selections.GetByName(DrawnMask.ACTIVE_MASK));
            
            if (source.HealMask != null)
            {
                _selections.Add(new DrawnMask(source.HealMask, _selections.getNextColor(), DrawnMask.HEAL_MASK));
            }
            else
            {
                // When the calibration has no heal mask, a new FrameMask of the calibration size
                // is used, so the named mask always exists.
                _selections.Add(new DrawnMask(new FrameMask(source.Size), _selections.getNextColor(), DrawnMask.HEAL_MASK));
            }
            
            if (source.ActiveMask != null)
            {
                _selections.Add(new DrawnMask(source.ActiveMask, _selections.getNextColor(), DrawnMask.ACTIVE_MASK));
            }
            else
            {
                _selections.Add(new DrawnMask(new FrameMask(source.Size), _selections.getNextColor(), DrawnMask.ACTIVE_MASK));
            }
            
            // Only a SensorCalibrationSet adds per-sensor masks; each covers the rectangle at that
            // sensor's location with its own size, is marked active and replaces any mask with the
            // same name.
            var set = source as SensorCalibrationSet;
            
            if (set != null)
            {
                for (int i = 0; i < set.Calibrations.Count; i++ )
                {
                    ISensorCalibration sensorCal = set.Calibrations[i];
                    
                    // For a sensor at (10, 0) sized 20 by 30, the Rectangle spans x 10 to 29 and y
                    // 0 to 29 of the set's frame.
                    DrawnMask mask = new DrawnMask(new FrameMask(set.Size, new Rectangle(set.Locations[i], sensorCal.Size)), _selections.getNextColor(), sensorCal.Name)
                    {
                        Active = true
                    };

                    _selections.Remove(_selections.GetByName(sensorCal.Name));
                    _selections.Add(mask);
                }
            }
        }
            
        public void RemoveFrame(int i)
        {
            // The frame list only mirrors the calibration, and this and the other mutators throw
            // InvalidOperationException unconditionally.
            throw new InvalidOperationException();
        }

        public void Clear()
        {
            throw new InvalidOperationException();
        }

        public IDataFrame GetFrame(int i)
        {
            // The index points into the filtered list, so the same index can name a different
            // frame after FilterFrames runs.
            IDataFrame rtn = _frames[i];

            return rtn;
        }

        public IDataFrameInfo GetFrameInfo(int i)
        {
            IDataFrameInfo info = _frames[i];

            return info;
        }

        public void AddFrame(IDataFrame frame)
        {
            throw new InvalidOperationException();
        }

        public void RemoveRange(int index, int count)
        {
            throw new InvalidOperationException();
        }

        public double GetMaxPsi()
        {
            // Because it starts at double.MinValue, an empty filtered list returns double.MinValue
            // rather than zero.
            double result = double.MinValue;
            
            _frames.ForEach(d => result = Math.Max(result, d.Psi));
            
            return result;
        }

        public List<CalibrationFrameType> GetFrameTypes()
        {
            // Types are taken from all calibration frames, not the filtered list, each appearing
            // once, in enum order.
            List<CalibrationFrameType> a = 
                _cal.GetCalFrames().Select(f => f.Type).Distinct().OrderBy(f => f).ToList();
            
            return a;
        }

        public void FilterFrames(CalibrationFrameType t)
        {
            SetFilterFrameType(t);
            
            _frames.Clear();
            
            foreach (var frame in _cal.GetCalFrames())
            {
                // ANY keeps every frame, while any other type keeps only exact matches, in
                // calibration order.
                bool filter = t == CalibrationFrameType.ANY || frame.Type == t;
                
                if (filter)
                {
                    _frames.Add(frame);
                }
            }
        }
        
        #endregion
    }
}
