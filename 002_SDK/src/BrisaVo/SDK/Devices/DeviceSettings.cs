/*
 * Holds the acquisition settings of a measuring device: matrix and physical size, a rectangular
 * frame inside the matrix, raw value limits, calibration objects, correction flags, reading mode,
 * batch limits and thread priority. The setters for the matrix, the frame and the physical size
 * validate their input and keep the frame inside the matrix. Because of this, each constructor
 * sets the matrix size first, then the frame size, then the frame location. GetObjectData writes
 * the settings under named keys. The MxSerializationInfo constructor reads them back and supplies
 * defaults for several keys it does not find. CloneSettings builds a separate copy through the
 * copy constructor.
 */
namespace BrisaVo.SDK.Devices
{
    using Serialization;
    using Exceptions;
    using Models;
    using Calibration;
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Threading;

    /// <summary>
    /// The keys written by GetObjectData must match, spelling included, the keys read by the
    /// MxSerializationInfo constructor, or a stored value is not read back.
    /// </summary>
    [SerializationVersion(1)]
    [SerializationGuid("4255B4B1-5EC7-48b3-9E2D-A65F340F8AD4")]
    public class DeviceSettings : AbstractSettings, IDeviceSettings
    {
        #region Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _recordRaw;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _useCreepCompensation;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _useLineAdjustment;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _useSensorCalibration;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _useBoxCalibration;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _useCompression;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _useArea;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ThreadPriority _priority;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ushort _minRaw;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ushort _maxRaw;

        /// <summary>
        /// Matrix size in cells. The DeviceSize, FrameSize and FrameLocation setters keep this size
        /// and the frame fields below in step.
        /// </summary>
        private Size _matrixSize;
        private RealSize _devicePhysicalSize;
        private Point _frameLocation;
        private Size _frameSize;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ISensorCalibration _cal;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TransformationMask _transformMask;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IBoxCalibration _boxCal;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private EldedexReadingMode _mReadingMode;

        /// <summary>
        /// The BatchModeBufferSize setter enforces a range of 1 to 5000, but the deserializing
        /// constructor writes this field directly.
        /// </summary>
        private int _batchModeBufferSize;

        private int _batchModeFps;

        #endregion Fields

        #region Constructors

        public DeviceSettings()
        {
            // DeviceSize goes first. The frame is still at the origin and equal to the 0x0 matrix,
            // so the setter makes the frame follow and gives a 1x1 frame before FrameSize and
            // FrameLocation are checked against the matrix.
            DeviceSize = new Size(1, 1);
            DevicePhysSize = new RealSize(1, 1);
            FrameSize = new Size(1, 1);
            FrameLocation = new Point(0, 0);
            ReadingMode = EldedexReadingMode.Batch;
            TransformMask = null;
            BatchModeBufferSize = 200;
            BatchModeFps = 50;
            BoxCal = null;
            Cal = null;
            MinRawValue = 0;
            MaxRawValue = 4095;
            DevicePriority = ThreadPriority.Highest;
            UseCreepCompensation = true;
            UseLineAdjustment = true;
            UseBoxCalibration = true;
            UseSensorCalibration = true;
            RecordRaw = true;
            UseCompression = true;
            UseArea = false;
        }

        /// <summary>
        /// Rebuilds settings from serialized values. For missing keys, the flags, batch values and
        /// priority fall back to the same values as the parameterless constructor.
        /// </summary>
        protected DeviceSettings(MxSerializationInfo info)
        {
            int matrixWidth = info.GetInt32("MatrixSizeX");
            int matrixHeight = info.GetInt32("MatrixSizeY");
            // A stored width or height of zero or less makes the DeviceSize setter throw, and that
            // exception is not caught here.
            DeviceSize = new Size(matrixWidth, matrixHeight);

            UseBoxCalibration = info.Get("UseBoxCal", true);
            UseCreepCompensation = info.Get("UseCreapComp", true);
            UseLineAdjustment = info.Get("UseLineAdjust", true);
            UseSensorCalibration = info.Get("UseSensorCal", true);
            RecordRaw = info.Get("RecordRaw", true);
            UseCompression = info.Get("UseCompression", true);
            UseArea = info.Get("UseArea", false);

            var physMatrixWidth = info.GetDouble("MatrixPhysWidth");
            var physMatrixHeight = info.GetDouble("MatrixPhysHeight");

            // Physical sizes of zero or less are replaced by 1 before assignment, because the
            // DevicePhysSize setter throws on them.
            if (physMatrixHeight <= 0)
            {
                physMatrixHeight = 1;
            }

            if (physMatrixWidth <= 0)
            {
                physMatrixWidth = 1;
            }

            DevicePhysSize = new RealSize(physMatrixWidth, physMatrixHeight);

            var frameLocationX = info.GetInt32("FrameLocationX");
            var frameLocationY = info.GetInt32("FrameLocationY");

            var frameSizeWidth = info.GetInt32("FrameSizeWidth");
            var frameSizeHeight = info.GetInt32("FrameSizeHeight");

            // FrameSize is set before FrameLocation, so the location is checked against the
            // restored frame size. If either setter rejects the pair, the frame becomes the whole
            // matrix at the origin. Example: with a 32x32 matrix, a 16x16 frame at (20,0) fails
            // since 20+16 > 32, leaving a 32x32 frame at (0,0).
            try
            {
                FrameSize = new Size(frameSizeWidth, frameSizeHeight);
                FrameLocation = new Point(frameLocationX, frameLocationY);
            }
            catch (EldedexSerializationException)
            {
                FrameLocation = new Point(0, 0);
                FrameSize = DeviceSize;
            }

            // The raw limits are read without defaults, unlike the flags above.
            MinRawValue = info.GetUInt16("MinRawValue");
            MaxRawValue = info.GetUInt16("MaxRawValue");

            // Any failure reading or casting the calibration leaves it null instead of failing the
            // whole load.
            try
            {
                Cal = (ISensorCalibration) info.GetValue("Cal");
            }
            catch (Exception)
            {
                Cal = null;
            }

            // The box calibration uses the same fallback to null.
            try
            {
                BoxCal = (IBoxCalibration) info.GetValue("BoxCal");
            }
            catch (Exception)
            {
                BoxCal = null;
            }

            // Without a stored mask, TransformMask keeps its field default.
            if (info.ContainsName("TransformationMask"))
            {
                TransformMask = (TransformationMask) (info.GetValue("TransformationMask"));
            }

            // A missing reading mode becomes enum value 0. A missing priority becomes 4, which is
            // ThreadPriority.Highest and matches the parameterless constructor.
            ReadingMode = (EldedexReadingMode) (info.ContainsName("ReadingMode") ? info.GetInt32("ReadingMode") : 0);
            // The batch values go straight into the fields, so stored values skip the range checks
            // of their setters.
            _batchModeBufferSize = info.Get("BatchModeBufferSize", 200);
            _batchModeFps = info.Get("BatchModeFps", 50);
            DevicePriority = (ThreadPriority) (info.ContainsName("DevicePriority") ? info.GetInt32("DevicePriority") : 4);
        }

        /// <summary>
        /// Copies another instance. The sensor calibration and transformation mask are duplicated
        /// through their own copy methods when present. BoxCal is assigned by reference, so both
        /// instances share it. The matrix size is set before the frame, for the same reason as in
        /// the other constructors.
        /// </summary>
        protected DeviceSettings(DeviceSettings setts)
        {
            Cal = setts.Cal?.CloneCalibration();
            DevicePhysSize = new RealSize(setts.DevicePhysSize.Width, setts.DevicePhysSize.Height);
            DevicePriority = setts.DevicePriority;
            DeviceSize = new Size(setts.DeviceSize.Width, setts.DeviceSize.Height);
            FrameSize = new Size(setts._frameSize.Width, setts.FrameSize.Height);
            FrameLocation = new Point(setts.FrameLocation.X, setts.FrameLocation.Y);
            MaxRawValue = setts.MaxRawValue;
            MinRawValue = setts.MinRawValue;
            ReadingMode = setts.ReadingMode;
            BoxCal = setts.BoxCal;
            BatchModeBufferSize = setts.BatchModeBufferSize;
            BatchModeFps = setts.BatchModeFps;
            TransformMask = setts.TransformMask?.getCopy();
            UseCreepCompensation = setts.UseCreepCompensation;
            UseLineAdjustment = setts.UseLineAdjustment;
            UseSensorCalibration = setts.UseSensorCalibration;
            UseBoxCalibration = setts.UseBoxCalibration;
            RecordRaw = setts.RecordRaw;
            UseCompression = setts.UseCompression;
            UseArea = setts.UseArea;
        }

        #endregion Constructors

        #region Properties

        public bool RecordRaw
        {
            get { return _recordRaw; }
            set { _recordRaw = value; }
        }

        public bool UseCreepCompensation
        {
            get { return _useCreepCompensation; }
            set { _useCreepCompensation = value; }
        }

        /// <summary>
        /// If <code>true</code> each adjacent pair of lines in the input matrix gets averaged
        /// </summary>
        public bool UseLineAdjustment
        {
            get { return _useLineAdjustment; }
            set { _useLineAdjustment = value; }
        }

        /// <summary>
        /// If <code>true</code> a sensibility adjustment is applied to input data
        /// </summary>
        public bool UseSensorCalibration
        {
            get { return _useSensorCalibration; }
            set { _useSensorCalibration = value; }
        }

        /// <summary>
        /// If <code>true</code> calculation of device's dimensions will depend
        /// on sensibility calibration which must be done prior to measurements
        /// </summary>
        public bool UseBoxCalibration
        {
            get { return _useBoxCalibration; }
            set { _useBoxCalibration = value; }
        }

        public bool UseCompression
        {
            get { return _useCompression; }
            set { _useCompression = value; }
        }

        public bool UseArea
        {
            get { return _useArea; }
            set { _useArea = value; }
        }

        public ThreadPriority DevicePriority
        {
            get { return _priority; }
            set { _priority = value; }
        }

        public ushort MinRawValue
        {
            get { return _minRaw; }
            set { _minRaw = value; }
        }

        public ushort MaxRawValue
        {
            get { return _maxRaw; }
            set { _maxRaw = value; }
        }

        /// <summary>
        /// Matrix size in cells. Setting it rejects a dimension of zero or less, then adjusts the
        /// frame. If the frame covered the whole matrix from the origin, it follows the new size.
        /// Otherwise the frame is kept unless its right or bottom edge reaches or passes the new
        /// width or height; in that case it is reset to the whole matrix at the origin. Example: an
        /// 8x8 frame at (4,4) stays with a new 16x16 matrix since 12 &lt; 16, but becomes 12x12 at
        /// (0,0) with a 12x12 matrix.
        /// </summary>
        public Size DeviceSize
        {
            get
            {
                var size = _matrixSize;
                return size;
            }
            set
            {
                if (value.Height <= 0 || value.Width <= 0)
                {
                    throw new EldedexSerializationException("Supplied input is an empty matrix");
                }

                if (_frameLocation.Equals(Point.Empty) && FrameSize.Equals(_matrixSize))
                {
                    _matrixSize = value;
                    // The frame size goes through its setter, which may check it against the
                    // matrix just stored. It always fits, because the frame sits at the origin and
                    // equals the matrix.
                    FrameSize = new Size(value.Width, value.Height);
                }
                else
                {
                    _matrixSize = value;

                    if (_frameLocation.X + _frameSize.Width >= _matrixSize.Width ||
                        _frameLocation.Y + _frameSize.Height >= _matrixSize.Height)
                    {
                        // The reset writes the fields directly, bypassing the FrameLocation and
                        // FrameSize setters.
                        _frameLocation = new Point(0, 0);
                        _frameSize = _matrixSize;
                    }
                }
            }
        }

        /// <summary>
        /// Physical size of the device measurement matrix, supplied by the vendor
        /// </summary>
        public RealSize DevicePhysSize
        {
            get
            {
                var ph = _devicePhysicalSize;
                return ph;
            }
            set
            {
                if (value.Height <= 0 || value.Width <= 0)
                {
                    throw new EldedexSerializationException("Physical measurement matrix cannot be empty");
                }

                _devicePhysicalSize = value;
            }
        }

        /// <summary>
        /// Gets the physical size of the framed area
        /// </summary>
        public RealSize FramePhysSize
        {
            get
            {
                // Scales the physical matrix size by the frame's share of cells in each direction.
                // Example: a physical size of 320x160 with a 32x16 matrix and an 8x4 frame gives
                // 320/32*8 = 80 by 160/16*4 = 40. A matrix with a zero dimension, which the
                // DeviceSize setter never stores, gives NaN for both values instead of a division
                // by zero.
                var framePhysSize = _matrixSize.Width > 0 && _matrixSize.Height > 0 ?
                                    new RealSize(
                                                _devicePhysicalSize.Width / _matrixSize.Width * _frameSize.Width,
                                                _devicePhysicalSize.Height / _matrixSize.Height * _frameSize.Height
                                                )
                                    : new RealSize(Double.NaN, Double.NaN);
                return framePhysSize;
            }
        }

        public Point FrameLocation
        {
            get
            {
                var point = _frameLocation;
                return point;
            }
            // Accepts a location only if the frame, at its current size, then lies wholly inside
            // the matrix; otherwise it throws. Example: with a 32x32 matrix and an 8x8 frame,
            // (24,24) is accepted and (25,24) throws. When moving and resizing a frame together,
            // the order of the FrameSize and FrameLocation assignments decides whether the
            // intermediate state passes.
            set
            {
                if (value.X >= 0 && value.Y >= 0 &&
                    value.Y + _frameSize.Height <= _matrixSize.Height &&
                    value.X + _frameSize.Width <= _matrixSize.Width)
                {
                    _frameLocation = value;
                }
                else
                {
                    throw new EldedexSerializationException("Invalid device frame location");
                }
            }
        }

        public Size FrameSize
        {
            get
            {
                var size = _frameSize;
                return size;
            }
            set
            {
                // Bounds checking runs only when the application setting Debug parses as true. A
                // missing or unparsable value leaves validate false, and the size is then stored
                // unchecked. When checked, the size must keep the frame inside the matrix from its
                // current location.
                string debugSetting = System.Configuration.ConfigurationManager.AppSettings["Debug"];
                bool validate;
                bool.TryParse(debugSetting, out validate);

                if (validate)
                {
                    if (value.Width >= 0 && value.Height >= 0 &&
                        _frameLocation.Y + value.Height <= _matrixSize.Height &&
                        _frameLocation.X + value.Width <= _matrixSize.Width)
                    {
                        _frameSize = value;
                    }
                    else
                    {
                        throw new EldedexSerializationException("Invalid device frame location");
                    }
                }
                else
                {
                    _frameSize = value;
                }
            }
        }

        public ISensorCalibration Cal
        {
            get { return _cal; }
            set { _cal = value; }
        }

        public TransformationMask TransformMask
        {
            get { return _transformMask; }
            set { _transformMask = value; }
        }

        public IBoxCalibration BoxCal
        {
            get { return _boxCal; }
            set { _boxCal = value; }
        }

        public EldedexReadingMode ReadingMode
        {
            get { return _mReadingMode; }
            set { _mReadingMode = value; }
        }

        public int BatchModeBufferSize
        {
            get
            {
                var size = _batchModeBufferSize;
                return size;
            }
            set
            {
                // Values outside 1 to 5000 throw EldedexException and leave the stored size
                // unchanged.
                if (value < 1 || value > 5000)
                {
                    throw new EldedexException($"Batch mode buffer size must be between 1 and 5000. Value '{value}' is not allowed" );
                }
                else
                {
                    _batchModeBufferSize = value;
                }
            }
        }

        public int BatchModeFps
        {
            get
            {
                var fps = _batchModeFps;
                return fps;
            }
            set
            {
                // Values outside 1 to 1000 throw EldedexException and leave the stored rate
                // unchanged.
                if (value < 1 || value > 1000)
                {
                    throw new EldedexException($"Batch mode frames per second value must be between 1 and 1000. '{value}' value is not allowed" );
                }
                else
                {
                    _batchModeFps = value;
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Returns a separate instance built by the copy constructor. EldedexSettings overrides
        /// this to copy its own fields as well.
        /// </summary>
        public override AbstractSettings CloneSettings()
        {
            AbstractSettings copy = new DeviceSettings(this);
            return copy;
        }

        /// <summary>
        /// Writes the settings under the keys the MxSerializationInfo constructor reads, with enums
        /// stored as ints. DistanceScale and HSpeedScale are always written as 1.0 and are not read
        /// back by this class.
        /// </summary>
        public override void GetObjectData(MxSerializationInfo info)
        {
            info.AddValue("MatrixSizeX", _matrixSize.Width);
            info.AddValue("MatrixSizeY", _matrixSize.Height);
            info.AddValue("MinRawValue", MinRawValue);
            info.AddValue("MaxRawValue", MaxRawValue);
            info.AddValue("FrameLocationX", _frameLocation.X);
            info.AddValue("FrameLocationY", _frameLocation.Y);
            info.AddValue("FrameSizeWidth", _frameSize.Width);
            info.AddValue("FrameSizeHeight", _frameSize.Height);
            info.AddValue("MatrixPhysWidth", _devicePhysicalSize.Width);
            info.AddValue("MatrixPhysHeight", _devicePhysicalSize.Height);
            info.AddValue("Cal", Cal);
            info.AddValue("BoxCal", BoxCal);
            info.AddValue("ReadingMode", (int) ReadingMode);
            info.AddValue("TransformationMask", TransformMask);
            info.AddValue("BatchModeBufferSize", BatchModeBufferSize);
            info.AddValue("BatchModeFps", BatchModeFps);
            info.AddValue("DevicePriority", (int) DevicePriority);
            info.AddValue("DistanceScale", 1.0);
            info.AddValue("HSpeedScale", 1.0);
            info.AddValue("UseBoxCal", UseBoxCalibration);
            info.AddValue("UseSensorCal", UseSensorCalibration);
            info.AddValue("UseLineAdjust", UseLineAdjustment);
            // This key's spelling matches the one read in the constructor. Changing either one
            // alone makes the stored flag fall back to its default of true.
            info.AddValue("UseCreapComp", UseCreepCompensation);
            info.AddValue("RecordRaw", RecordRaw);
            info.AddValue("UseCompression", UseCompression);
            info.AddValue("UseArea", UseArea);
        }

        #endregion Methods
    }
}
