using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using BrisaVo.SDK;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Devices;

namespace BrisaVo.Core.Forms.SessionPropertyGrid
{
	/// <summary>
	/// Property-grid model for device recording settings. Several setters throw on bad input, so
	/// loading stored settings that break a rule makes the constructor itself throw.
	/// </summary>
	internal class DeviceSettingsVm : BasePropertyGridVm
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool recordRaw;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool useCreepCompensation;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool useLineAdjustment;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool useSensorCalibration;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool useBoxCalibration;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool useCompression;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool useArea;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ThreadPriority devicePriority;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ushort minRawValue;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ushort maxRawValue;

		private Size deviceSize;

		private RealSize devicePhysSize;

		private Point frameLocation;

		private Size frameSize;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly string calName;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly string transformMaskName;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly string boxCalName;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private EldedexReadingMode readingMode;

		private int batchModeBufferSize;

		private int batchModeFps;

		public static Type ModelType
		{
			get
			{
				return typeof(DeviceSettings);
			}
		}

		public override string GetName
		{
			get
			{
				return f.fv(1192168458);
			}
		}

		/// <summary>
		///     Record Raw.
		/// </summary>
		[Browsable(true)]
		[DisplayName("Record RAW")]
		[Category("Calibration")]
		public bool RecordRaw
		{
			get
			{
				return recordRaw;
			}
			set
			{
				recordRaw = value;
			}
		}

		/// <summary>
		///     Record Calibrated.
		/// </summary>
		[Category("Calibration")]
		[DisplayName("Record Calibrated")]
		[Browsable(true)]
		public bool RecordCalibrated
		{
			get
			{
				return UseBoxCalibration;
			}
			// Writes both calibration flags at once, while the getter reports only
			// UseBoxCalibration. If the two flags were set apart under Calibration Details, this
			// shows the box flag alone.
			set
			{
				UseBoxCalibration = value;
				UseSensorCalibration = value;
			}
		}

		[Category("Calibration Details")]
		[DisplayName("Use Creep Compensation")]
		[Browsable(true)]
		public bool UseCreepCompensation
		{
			get
			{
				return useCreepCompensation;
			}
			set
			{
				useCreepCompensation = value;
			}
		}

		[DisplayName("Use Line Adjustment")]
		[Browsable(true)]
		[Category("Calibration Details")]
		public bool UseLineAdjustment
		{
			get
			{
				return useLineAdjustment;
			}
			set
			{
				useLineAdjustment = value;
			}
		}

		[DisplayName("Use Sensor Calibration")]
		[Browsable(true)]
		[Category("Calibration Details")]
		public bool UseSensorCalibration
		{
			get
			{
				return useSensorCalibration;
			}
			set
			{
				useSensorCalibration = value;
			}
		}

		[Browsable(true)]
		[Category("Calibration Details")]
		[DisplayName("Use Box Calibration")]
		public bool UseBoxCalibration
		{
			get
			{
				return useBoxCalibration;
			}
			set
			{
				useBoxCalibration = value;
			}
		}

		[Category("Calibration Details")]
		[DisplayName("Use Compression")]
		[Browsable(true)]
		public bool UseCompression
		{
			get
			{
				return useCompression;
			}
			set
			{
				useCompression = value;
			}
		}

		[DisplayName("Use Area")]
		[Category("Calibration Details")]
		[Browsable(true)]
		public bool UseArea
		{
			get
			{
				return useArea;
			}
			set
			{
				useArea = value;
			}
		}

		/// <summary>
		///     Priority of the recording thread.
		/// </summary>
		[DefaultValue(ThreadPriority.Highest)]
		[DisplayName("Priority")]
		[Browsable(true)]
		[Description("Priority of the recording thread.")]
		[Category("Record settings")]
		public ThreadPriority DevicePriority
		{
			get
			{
				return devicePriority;
			}
			set
			{
				devicePriority = value;
			}
		}

		/// <summary>
		///     Minimal pressure to be registered. All values below this threshold should not be considered as the pressure data.
		/// </summary>
		[Description("Minimal pressure to be registered. All values below this threshold should not be considered as the pressure data.")]
		[DisplayName("Min Raw Value")]
		[Category("Device data")]
		[Browsable(true)]
		public ushort MinRawValue
		{
			get
			{
				return minRawValue;
			}
			set
			{
				minRawValue = value;
			}
		}

		/// <summary>
		///     Maximal pressure to be registered. All values exceeding this threshold will be lowered to Max Value.
		/// </summary>
		[Category("Device data")]
		[Description("Maximal pressure to be registered. All values exceeding this threshold will be lowered to Max Value.")]
		[Browsable(true)]
		[DisplayName("Max Raw Value")]
		public ushort MaxRawValue
		{
			get
			{
				return maxRawValue;
			}
			set
			{
				maxRawValue = value;
			}
		}

		/// <summary>
		///     Size of the device sensor (a number of cells along each side of the device)
		/// </summary>
		[DisplayName("Device Size")]
		[Category("Device data")]
		[Description("Size of the device sensor (a number of cells along each side of the device).")]
		[Browsable(true)]
		public Size DeviceSize
		{
			get
			{
				Size result = deviceSize;
				return result;
			}
			// Zero or negative sides are rejected before anything is stored, so the frame checks
			// below never compare against an empty device.
			set
			{
				if (value.Height <= 0 || value.Width <= 0)
				{
					throw new EldedexSerializationException(f.fv(1192168473));
				}
				// When the frame still covers the whole device (at the origin and the same size),
				// it grows or shrinks with the device. Example: a frame of 32x32 at (0,0) on a
				// 32x32 device becomes 48x48 when the device is set to 48x48.
				if (frameLocation.Equals(Point.Empty) && FrameSize.Equals(deviceSize))
				{
					deviceSize = value;
					// Goes through the FrameSize setter, so the config-driven check there runs
					// against the new deviceSize, which is why deviceSize is assigned first.
					FrameSize = new Size(value.Width, value.Height);
				}
				else
				{
					deviceSize = value;
					// A partial frame that reaches the new far edge is reset to cover the whole
					// device. The test uses >=, so a frame ending exactly on the edge is reset
					// too: at (0,0) with width 16, a device width of 16 triggers the reset. The
					// reset writes the fields directly and skips the FrameSize setter.
					if (frameLocation.X + frameSize.Width >= deviceSize.Width || frameLocation.Y + frameSize.Height >= deviceSize.Height)
					{
						frameLocation = new Point(0, 0);
						frameSize = deviceSize;
					}
				}
			}
		}

		/// <summary>
		///     Size of the device sensor (inches along the device side)
		/// </summary>
		[DisplayName("Device Phys. Size")]
		[Browsable(true)]
		[Category("Device data")]
		[Description("Size of the device sensor (inches along the device side).")]
		public RealSize DevicePhysSize
		{
			get
			{
				RealSize result = devicePhysSize;
				return result;
			}
			set
			{
				// Both sides must be strictly positive; zero is rejected as well as negatives.
				if (value.Height <= 0.0 || value.Width <= 0.0)
				{
					throw new EldedexSerializationException(f.fv(1192168509));
				}
				devicePhysSize = value;
			}
		}

		/// <summary>
		///     Coordinates of the most top-left cell of a frame area on the device sensor.
		/// </summary>
		[Category("Record settings")]
		[Description("Coordinates of the most top-left cell of a frame area on the device sensor.")]
		[Browsable(true)]
		[DisplayName("Frame Location")]
		public Point FrameLocation
		{
			get
			{
				Point result = frameLocation;
				return result;
			}
			set
			{
				// The location must keep the current frame inside the device. Example: on a
				// 32-wide device with a 10-wide frame, X can be at most 22. The constructor sets
				// the frame size first, so this check uses the stored frame size.
				if (value.X >= 0 && value.Y >= 0 && value.Y + frameSize.Height <= deviceSize.Height && value.X + frameSize.Width <= deviceSize.Width)
				{
					frameLocation = value;
					return;
				}
				throw new EldedexSerializationException(f.fv(1192168664));
			}
		}

		/// <summary>
		///     Size of a frame read from the device
		/// </summary>
		[Browsable(true)]
		[DisplayName("Frame Size")]
		[Description("Size of a frame read from the device.")]
		[Category("Record settings")]
		public Size FrameSize
		{
			get
			{
				Size result = frameSize;
				return result;
			}
			set
			{
				// The bounds check applies only when the app setting parses as true. A missing or
				// unparsable value leaves result false, and then any size, including negative
				// sides, is accepted.
				string text = ConfigurationManager.AppSettings[f.fv(1192168693)];
				bool.TryParse(text, out var result);
				bool isValid;
				if (result)
				{
					// Uses <=, so a frame that ends exactly on the device edge is valid here. This
					// differs from the >= reset test in DeviceSize.
					isValid = value.Width >= 0 && value.Height >= 0 && FrameLocation.Y + value.Height <= deviceSize.Height && FrameLocation.X + value.Width <= deviceSize.Width;
				}
				else
				{
					isValid = true;
				}
				if (isValid)
				{
					frameSize = value;
					return;
				}
				throw new EldedexSerializationException(f.fv(1192168664));
			}
		}

		/// <summary>
		///     Calibration Name
		/// </summary>
		[Description("Name of the sensor calibration")]
		[Category("Device data")]
		[Browsable(true)]
		[DisplayName("Calibration")]
		public string CalName
		{
			get
			{
				return calName;
			}
		}

		/// <summary>
		///     Transform Mask name
		/// </summary>
		[Browsable(true)]
		[Description("Transformation mask name")]
		[Category("Record")]
		[DisplayName("Transform Mask")]
		public string TransformMaskName
		{
			get
			{
				return transformMaskName;
			}
		}

		/// <summary>
		///     Box Calibration Name
		/// </summary>
		[Browsable(true)]
		[Description("Name of the box calibration")]
		[Category("Device data")]
		[DisplayName("Box calibration")]
		public string BoxCalName
		{
			get
			{
				return boxCalName;
			}
		}

		/// <summary>
		///     Device Reading Mode. Single frame per request or batch reading.
		/// </summary>
		[Browsable(true)]
		[DisplayName("Reading Mode")]
		[DefaultValue(EldedexReadingMode.Single)]
		[Description("Device reading mode. Single frame per request or batch reading.")]
		[Category("EldeDex Settings")]
		public EldedexReadingMode ReadingMode
		{
			get
			{
				return readingMode;
			}
			set
			{
				readingMode = value;
			}
		}

		/// <summary>
		///     Number of most recent readings to preserve. Must be between 1 and 5000.
		/// </summary>
		[DefaultValue(200)]
		[Browsable(true)]
		[DisplayName("Batch Mode Buffer Size")]
		[Category("Reading Mode Settings")]
		[Description("Number of most recent readings to preserve. Must be between 1 and 5000.")]
		public int BatchModeBufferSize
		{
			get
			{
				int result = batchModeBufferSize;
				return result;
			}
			set
			{
				// Accepts 1 to 5000 inclusive. The message is formatted with the current value,
				// not the rejected one.
				if (value < 1 || value > 5000)
				{
					throw new EldedexException(string.Format(f.fv(1192168597), BatchModeBufferSize));
				}
				batchModeBufferSize = value;
			}
		}

		/// <summary>
		///     Desired Frames Per Second (FPS) rate for batch reading mode. Must be between 1 and 1000 NOTE: Actual speed will not
		///     exceed the hardware capability.
		/// </summary>
		[DisplayName("Batch Mode FPS")]
		[Description("Desired Frames Per Second (FPS) rate for batch reading mode. Must be between 1 and 1000. NOTE: Actual speed will not exceed the hardware capability.")]
		[Category("Reading Mode Settings")]
		[Browsable(true)]
		[DefaultValue(50)]
		public int BatchModeFps
		{
			get
			{
				int result = batchModeFps;
				return result;
			}
			set
			{
				// Accepts 1 to 1000 inclusive. As with the buffer size, the message shows the
				// value already stored, not the one rejected.
				if (value < 1 || value > 1000)
				{
					throw new EldedexException(string.Format(f.fv(1192168634), BatchModeFps));
				}
				batchModeFps = value;
			}
		}

		/// <summary>
		/// The order is important: DeviceSize must come before FrameSize and FrameLocation, because
		/// both setters check against deviceSize, and FrameSize before FrameLocation, which checks
		/// against the frame size. Stored values outside the ranges above make this
		/// constructor throw.
		/// </summary>
		public DeviceSettingsVm(DeviceSettings e)
		{
			// A null calibration or mask is shown by a fixed placeholder name. These names are
			// read-only and are never written back.
			boxCalName = e.BoxCal == null ? f.fv(1192177847) : e.BoxCal.Name;
			calName = e.Cal == null ? f.fv(1192177847) : e.Cal.Name;
			transformMaskName = e.TransformMask == null ? f.fv(1192177998) : e.TransformMask.Name;
			UseCompression = e.UseCompression;
			UseArea = e.UseArea;
			BatchModeBufferSize = e.BatchModeBufferSize;
			RecordRaw = e.RecordRaw;
			UseCreepCompensation = e.UseCreepCompensation;
			UseLineAdjustment = e.UseLineAdjustment;
			UseSensorCalibration = e.UseSensorCalibration;
			UseBoxCalibration = e.UseBoxCalibration;
			DevicePriority = e.DevicePriority;
			MinRawValue = e.MinRawValue;
			MaxRawValue = e.MaxRawValue;
			DeviceSize = e.DeviceSize;
			DevicePhysSize = e.DevicePhysSize;
			FrameSize = e.FrameSize;
			FrameLocation = e.FrameLocation;
			ReadingMode = e.ReadingMode;
			BatchModeFps = e.BatchModeFps;
		}

		public override void FillModel(object e)
		{
			FillDeviceModel((DeviceSettings)e);
		}

		/// <summary>
		/// Setting DeviceSize here runs no checks against the target, so whether the stored frame
		/// stays consistent depends on the DeviceSettings setters.
		/// </summary>
		protected virtual void FillDeviceModel(DeviceSettings e)
		{
			e.UseCompression = UseCompression;
			e.UseArea = UseArea;
			e.BatchModeBufferSize = BatchModeBufferSize;
			e.RecordRaw = RecordRaw;
			e.UseCreepCompensation = UseCreepCompensation;
			e.UseLineAdjustment = UseLineAdjustment;
			e.UseSensorCalibration = UseSensorCalibration;
			e.UseBoxCalibration = UseBoxCalibration;
			e.DevicePriority = DevicePriority;
			e.MinRawValue = MinRawValue;
			e.MaxRawValue = MaxRawValue;
			e.DeviceSize = DeviceSize;
			e.DevicePhysSize = DevicePhysSize;
			e.FrameLocation = FrameLocation;
			e.FrameSize = FrameSize;
			e.ReadingMode = ReadingMode;
			e.BatchModeFps = BatchModeFps;
		}
	}
}
