/*
 * Maps raw per-cell sensor readings to pressure and back, using calibration frames taken at known
 * pressures. Init sorts the frames into a zero-pressure baseline, the pressure points of one
 * direction ordered by psi, and optional heal, active-cell and area frames. Initialize then builds
 * a raw-to-psi lookup table for every cell, and calibrate uses these tables to convert a frame in
 * place. removeFrame and FixZero change the frame list or baseline and clear _initialized, so the
 * tables are rebuilt on the next calibrate. With a box calibration attached, frames are
 * box-calibrated in memory but saved in their earlier form, and loading applies the box
 * calibration again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using BrisaVo.SDK.Calibration.Box;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Calibration.Sensor
{
	/// <summary>
	///     Sensor calibration. Serializable
	/// </summary>
	[SerializationGuid("17F21F32-D289-4fb3-B048-051A2DACBE9C")]
	[SerializationVersion(1)]
	public class SensorCalibration : IMxSerializable, ISensorCalibration
	{
		private readonly BoxCalibration _boxCalibration;
		// Each box-calibrated frame with its copy from before, which is what is saved, since
		// loading calibrates it again with the saved mask.
		private readonly Dictionary<ICalibrationFrame, ICalibrationFrame> _unboxedFrames = new Dictionary<ICalibrationFrame, ICalibrationFrame>();
		private TransformationMask _transformationMask;
		/// <summary>
		/// Every stored frame, including the Heal, Mask and Area frames. Size is read from the
		/// first entry, so the list must never be empty when Init runs.
		/// </summary>
		private readonly List<ICalibrationFrame> _calibrationFrames;
		/// <summary>
		/// Multiplier for the psi values written into frames. It is 100 in every constructor except
		/// the deserializing one, which reads it back.
		/// </summary>
		private readonly int _scale;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        
        private string _name;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        
        private readonly Mmode _mmode;

		/// <summary>
		/// One lookup table per cell, at index y * Size.Width + x. Each table maps a raw value to
		/// psi * _scale and is built lazily by Initialize.
		/// </summary>
		private ushort[][] _array;
		/// <summary>
		/// The non-zero frames of either the Up or the Down set, sorted by ascending psi.
		/// </summary>
		private ICalibrationFrame[] _calibrationArray;
		private bool _initialized;
		private FrameMask _liveFrameMask, _activeFrameMask;

		/// <summary>
		/// Zero-pressure baseline. When no stored frame qualifies, Init synthesizes an all-zero
		/// frame that is not added to _calibrationFrames.
		/// </summary>
		private ICalibrationFrame _upFrame;

		private ICalibrationFrame _areaFrame;

		/// <summary>
		///     Sensor calibration constructor
		/// </summary>
		/// <param name="frames"> Сalibration Frames</param>
		public SensorCalibration(IEnumerable<ICalibrationFrame> frames)
		{
            _scale = 100;
			

			
            _calibrationFrames = new List<ICalibrationFrame>();
			_calibrationFrames.AddRange(frames);
			Init();
		}
        
		/// <summary>
		/// Runs the base constructor first, so Init has already classified these frames before
		/// recalc_box box-calibrates the same frame objects. The tables are only built later, from
		/// the calibrated values.
		/// </summary>
		public SensorCalibration(CalibrationFrame[] cfs, BoxCalibration boxCal,  TransformationMask transformationMask, Mmode mode) : this(cfs)
		{
			_boxCalibration = boxCal;
			_mmode = mode;
			recalc_box(boxCal, transformationMask, _calibrationFrames, mode);
			
		}

		/// <summary>
		/// Reads back what GetObjectData writes. Name defaults to null and the mode defaults to 0
		/// when they are absent.
		/// </summary>
		protected SensorCalibration(MxSerializationInfo info)
		{
				_scale = info.GetInt32(nameof(_scale));

				Name = info.GetString(nameof(Name), null);
			_mmode = (Mmode)info.Get(nameof(Mmode), 0);
			try
			{
				// The frames are first read as an ICalibrationFrame array. If that cast throws,
				// the catch reads them again as a Frame array and casts each element.
				var arr = info.GetValue(nameof(_calibrationFrames));
				_calibrationFrames = ((ICalibrationFrame[])arr).ToList();
			}
			catch (Exception)
			{
				_calibrationFrames = new List<ICalibrationFrame>();
                var frame = (Frame[])info.GetValue(nameof(_calibrationFrames));
				foreach (var frame1 in frame)
				{
					_calibrationFrames.Add((ICalibrationFrame)frame1);
				}
			}

			// Owner is set only when every frame is a CalibrationFrame.
			if (_calibrationFrames.All(f => f is CalibrationFrame))
				_calibrationFrames.ForEach(fr =>
				{
					// ReSharper disable once PossibleNullReferenceException
					((CalibrationFrame)fr).Owner = this;
				});
			
			// The saved frames are the pre-box copies, so the box calibration is applied again
			// here, before Init sorts the frames. A missing mask is passed on as null.
			if (info.ContainsName(nameof(_boxCalibration)))
			{
				_boxCalibration = (BoxCalibration) info.GetValue(nameof(_boxCalibration));
				var transMask = info.ContainsName(nameof(TransformationMask)) ? (TransformationMask)info.GetValue(nameof(TransformationMask)) : null;
				
				recalc_box(_boxCalibration, transMask, _calibrationFrames, Mmode);
				
			}

			Init();
		}

		/// <summary>
		///     Copy Constructor
		/// </summary>
		/// <param name="cb">Calibration Object To Copy</param>
		protected SensorCalibration(SensorCalibration cb)
		{
			// Each frame is cloned. Each clone is mapped to the same pre-box copy as its source,
			// while the box calibration and the mask are shared by reference. _array is not
			// copied; Init leaves the copy uninitialized, so its tables are built on first use.
			Name = cb.Name;
            _scale = 100;
			_calibrationFrames = new List<ICalibrationFrame>();
			foreach (var fr in cb._calibrationFrames)
			{
				var copy = (ICalibrationFrame)fr.Clone();
				_calibrationFrames.Add(copy);
				if (cb._unboxedFrames.TryGetValue(fr, out var unboxed))
					_unboxedFrames[copy] = unboxed;
			}
			_boxCalibration = cb._boxCalibration;
			_transformationMask = cb._transformationMask;
			_mmode = cb.Mmode;
			Location = cb.Location;
			
			
			Init();
		}

		/// <summary>
		/// Applies box calibration to calibration frames
		/// </summary>
		/// <param name="boxCalibration"></param>
		/// <param name="transformationMask"></param>
		/// <param name="frames"></param>
		/// <param name="newMode"></param>
		private void recalc_box(IBoxCalibration boxCalibration, TransformationMask transformationMask, IEnumerable<IDataFrame> frames, Mmode newMode)
		{
			// A null box calibration leaves the frames and _transformationMask untouched. Only
			// CalibrationFrame instances are recorded and calibrated.
			if (boxCalibration == null) return;
			_transformationMask = transformationMask;
			var array = frames.Where(f => f is CalibrationFrame);
			foreach (var fr in array)
			{
				// The clone is taken before Calibrate, so it keeps the state that GetObjectData
				// saves.
				_unboxedFrames[(ICalibrationFrame)fr] = (ICalibrationFrame)fr.Clone();
				boxCalibration.Calibrate(fr, transformationMask, newMode);
			}
		}

		/// <summary>
		/// Rebuilds every derived field from _calibrationFrames and marks the tables stale. It must
		/// run after any change to the frame list.
		/// </summary>
		private void Init()
		{
			ICalibrationFrame cf;
			var upC = new SortedDictionary<double, ICalibrationFrame>();
			var downC = new SortedDictionary<double, ICalibrationFrame>();
			_upFrame = null;
			_calibrationArray = null;

			_areaFrame = null;

			// The masks are cleared here while their backing frames stay in _calibrationFrames.
			// Heal and Mask frames are then rebuilt from the list.
			_activeFrameMask = null;
			_activeFrame = null;
			_liveFrameMask = null;
			_healFrame = null;
			AreaFrame = null;
			_initialized = false;
			for (var i = 0; i < _calibrationFrames.Count; ++i)
			{
				cf = _calibrationFrames[i];
				if (cf.Type == CalibrationFrameType.Heal)
				{
					// HealMask reads _liveFrameMask, which was cleared above, so a second Heal
					// frame in the list is rejected.
					if (HealMask != null)
						throw new EldedexException("Only one calibarion file may be Heal");
					_healFrame = cf;
					// Stored heal frames are inverted on load. The stored frame itself is left
					// as it is.
					_liveFrameMask = new FrameMask(cf).Invert();
					continue;
				}

				if (cf.Type == CalibrationFrameType.Mask)
				{
					if (ActiveMask != null)
					{
						throw new EldedexException("Only one calibarion file may be Mask");
					}
					// _activeFrame is set before the ActiveMask setter runs, so the setter
					// rewrites cf from its own mask instead of creating and adding another Mask
					// frame.
					_activeFrame = cf;
					ActiveMask = new FrameMask(cf);
					continue;
				}
			
				// Any Up or Down frame below 0.001 psi becomes the baseline; if there are several,
				// the last one in the list wins. It is kept out of the sorted set.
				if (cf.Psi < 0.001 && (cf.Type == CalibrationFrameType.Up || cf.Type == CalibrationFrameType.Down))
				{
					_upFrame = cf;
					continue;
				}

				if (cf.Type == CalibrationFrameType.Up)
				{
					// A repeated psi keeps the first frame with that value.
					if (!upC.ContainsKey(cf.Psi))
						upC.Add(cf.Psi, cf);
					continue;
				}

				if (cf.Type == CalibrationFrameType.Down)
				{
					if (!downC.ContainsKey(cf.Psi))
						downC.Add(cf.Psi, cf);
					continue;
				}

				if (cf.Type == CalibrationFrameType.Area)
				{
					// With _areaFrame already pointing at cf, the setter copies values into this
					// same frame and does not add it to the list again. If there are several Area
					// frames, the last one wins.
					_areaFrame = cf;
					AreaFrame = (CalibrationFrame)_areaFrame;
				}
			}

			if (_upFrame == null)
			{
				var w = Size;
				var upA = new ushort[w.Height * w.Width];
				_upFrame = new CalibrationFrame(Size, upA, _calibrationFrames[0].Scale, CalibrationFrameType.None, 0.0, new GainDelay());
			}

			if (_areaFrame == null)
			{
				var w = Size;
				// The default area frame is filled with 100 at scale 100, a factor of 1.0, so the
				// first CalculateForce overload leaves values unchanged.
				var areaA = Enumerable.Repeat((ushort)100, w.Height * w.Width).ToArray();
				_areaFrame = new CalibrationFrame(Size, areaA, 100, CalibrationFrameType.Area, 999.0, new GainDelay());
			}

			// Whichever direction has more pressure points is used; a tie picks Down. If both sets
			// are empty, _calibrationArray is empty and CalcUsToPsi fails on Last().
			var cCount = (upC.Count > downC.Count) ? upC : downC;

			_calibrationArray = cCount.Values.OrderBy(p => p.Psi).ToArray();

		}

		/// <summary>
		///     Initializes the calibration matrix.
		/// </summary>
		public void Initialize()
		{
			// Skipped until Init or FixZero clears _initialized. Each cell's table ends at that
			// cell's raw value in the highest-psi frame.
			if (_initialized) return;
			_array = new ushort[Size.Width * Size.Height][];
			for (var y = 0; y < Size.Height; ++y)
				for (var x = 0; x < Size.Width; ++x)
					_array[y * Size.Width + x] = CalcUsToPsi(new Point(x, y));
			_initialized = true;
		}

		/// <summary>
		///     Calculates raw to pressure values per pixel
		/// </summary>
		/// <param name="p">Coordinates on sensor</param>
		/// <returns>list of raw to pressure values</returns>
		public ushort[] CalcUsToPsi(Point p)
		{
			// Builds a piecewise-linear table from the baseline to the highest-psi frame. Entries
			// below the baseline raw value stay 0. Example at scale 100: baseline raw 10 at 0 psi
			// and a frame with raw 60 at 5 psi give a slope of 5/50 = 0.1, so raw 35 maps to (0 +
			// 25 * 0.1) * 100 = 250.
			var lcf = _calibrationArray.Last();
			var maxUs = lcf.Get(p);
			var result = new ushort[maxUs + 1];
			ICalibrationFrame cf1 = _upFrame;
			var enumerator = _calibrationArray.GetEnumerator();
			enumerator.MoveNext();
			var cf2 = (CalibrationFrame) enumerator.Current;
			// Skips frames whose raw value at p does not exceed the baseline, so the first segment
			// rises from it.
			while (cf2.Get(p) <= _upFrame.Get(p) && enumerator.MoveNext())
				cf2 = (CalibrationFrame) enumerator.Current;
			var US2 = cf2.Get(p);
			var US1 = cf1.Get(p);
			var psi1 = cf1.Psi;
			var dPsi = cf2.Psi - psi1;
			var dUsIndex = US2 - US1;
			// The slope falls back to 0 when IsWithinMagnitude judges the raw span negligible,
			// which avoids dividing by zero.
			var coef = NumericExtensions.IsWithinMagnitude(dUsIndex, 0.000000001) ? 0 : dPsi / dUsIndex;
			for (int usIndex = _upFrame.Get(p); usIndex <= maxUs; ++usIndex)
			{
				// correct center
				if ((US2 <= usIndex) && (cf2 != lcf))
				{
					cf1 = cf2;
					while (enumerator.MoveNext())
					{
						cf2 = (CalibrationFrame) enumerator.Current;
						if ((cf2 != cf1) && ((cf2.Get(p) - cf1.Get(p)) >= ((cf2.Psi - cf1.Psi)*2)))
							break;
					}
					US2 = cf2.Get(p);
					US1 = cf1.Get(p);
					psi1 = cf1.Psi;
					dPsi = cf2.Psi - psi1;
					dUsIndex = US2 - US1;
					coef = NumericExtensions.IsWithinMagnitude(dUsIndex, 0.000000001) ? 0 : dPsi / dUsIndex;
				}

				// The value is multiplied by _scale and clamped to the ushort range.
				result[usIndex] = NumericExtensions.ToClampedUInt16((psi1 + (usIndex - US1)*coef)*_scale);
			}

			return result;
		}

		/// <summary>
		/// Returns 0 for a cell without a table. A raw value beyond the table's end makes
		/// SequenceExtender lengthen the table, which is stored back, and the lookup is retried.
		/// </summary>
		private ushort GetUsToPsi(int x, int y, ushort index)
		{
			var idx = y * Size.Width + x;
			var arr = _array[idx];
			if (arr == null)
				return 0;
			if (arr.Length > index) return arr[index];
			_array[idx] = new SequenceExtender().ExtendSequence(arr, index);
			return GetUsToPsi(x, y, index);
		}

		/// <summary>
		///     Calculates pressure value from print USB Value
		/// </summary>
		/// <param name="x">Sensor coordinate X</param>
		/// <param name="y">Sensor Coordinate Y</param>
		/// <param name="psi">Pressure measure Value</param>
		/// <param name="isUp">Not used</param>
		/// <returns>Raw sensor value</returns>
		public ushort PsiToUs(int x, int y, double psi, bool isUp)
		{
			// Inverse of the lookup, interpolating linearly between calibration frames; isUp is
			// ignored. Example: frames at 5 psi (raw 60) and 10 psi (raw 100) give 60 + 40 * 2.5 /
			// 5 = 80 for 7.5 psi. The result is truncated to ushort.
			ushort result;
			if (NumericExtensions.IsApproximatelyEqual(psi, 0, 0.000000001))
			{
				result = _upFrame.Get(x, y);
			}
			else
			{
				var n = 0;
				while ((n < _calibrationArray.Length) && (_calibrationArray[n].Psi < psi))
					++n;
				if (n == _calibrationArray.Length)
				{
					// A pressure above the highest frame returns that frame's raw value, with no
					// extrapolation.
					result = (_calibrationArray[_calibrationArray.Length - 1]).Get(x, y);
				}
				else
				{
					double p1;
					ushort us1;
					if (n == 0)
					{
						// Below the first frame, the interpolation starts from the baseline at 0
						// psi.
						p1 = 0;
						us1 = _upFrame == null ? (ushort)0 : _upFrame.Get(x, y);
					}
					else
					{
						p1 = _calibrationArray[n - 1].Psi;
						us1 = (_calibrationArray[n - 1]).Get(x, y);
					}

					var us2 = (_calibrationArray[n]).Get(x, y);
					var p2 = _calibrationArray[n].Psi;
					result = (ushort)(us1 + ((us2 - us1) * (psi - p1) / (p2 - p1)));
				}
			}

			return result;
		}

		/// <summary>
		///     Converts raw values to pressure measure
		/// </summary>
		/// <param name="frm">source frame</param>
		public void calibrate(IDataFrame frm)
		{
			calibrate(frm, new Point(0, 0));
		}

		/// <summary>
		///     Converts raw values to pressure measure
		/// </summary>
		/// <param name="frm">source frame</param>
		/// <param name="loc">device position on mmode sensor</param>
		public void calibrate(IDataFrame frm, Point loc)
		{
			// Overwrites frm in place, building the tables first if they are stale. The cell at
			// (x, y) reads the table at loc + (x, y), so loc plus the frame's size is expected to
			// stay within Size.
			if (!_initialized)
				Initialize();
			var frm1 = frm;
			for (var y = 0; y < frm.Height; ++y)
				for (var x = 0; x < frm.Width; ++x)
					frm1.Set(x,y,GetUsToPsi(loc.X+x, loc.Y+y, frm1.Get(x, y)));
			// Heal smoothing runs after conversion, so pixels are smoothed in psi units.
			if (HealMask != null)
				new FrameSmoother().SmoothMaskedPixels(HealMask, frm1);
			// Stored values become psi * 100 (with the default _scale), so readers must divide by
			// Scale.
			frm1.Scale = _scale;
			frm1.Units = BrisaVoDataUnits.PSI;
		}

		/// <summary>
		///     Sensor size
		/// </summary>
		public Size Size => new Size(_calibrationFrames[0].Width, _calibrationFrames[0].Height);

		/// <summary>
		///     Loads Sensor Calibration object from csv file
		/// </summary>
		/// <param name="filename">Path to csv file</param>
		/// <returns>Sensor Calibration</returns>
		public static SensorCalibration loadFromCsvOld(string filename)
		{
			// Skips the first line, maps each non-empty, upper-cased and trimmed header name of
			// the second line to its column index, skips the third line, and parses each remaining
			// non-empty line as one frame. A repeated header name makes Dictionary.Add throw.
			var frames = new List<CalibrationFrame>();
			var header = new Dictionary<string, int>();
			// FileShare.ReadWrite lets the file be read while another process still has it open
			// for writing.
			using (TextReader txr = new StreamReader(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
			{
				txr.ReadLine();
				var headerLine = txr.ReadLine();
				var phs = headerLine.Split(',');
				for (var i = 0; i < phs.Length; ++i)
				{
					if (phs[i].Length > 0)
						header.Add(phs[i].ToUpper().Trim(), i);
				}
				txr.ReadLine();
				string line;
                
				while ((line = txr.ReadLine()) != null)
				{
					
					if (line.Length > 0)
						frames.Add(CalibrationFrame.FromCsvRow(line, header));
				}
                
			}
			var sc = new SensorCalibration(frames.ToArray())
			{
				Name = Path.GetFileNameWithoutExtension(filename)
			};
			return sc;
		}

		/// <summary>
		///     Removes calibration frame with index from calibration frames
		/// </summary>
		/// <param name="ind">Index Of Frame To Remove</param>
		public void removeFrame(int ind)
		{
			// Init then rebuilds every derived field. Removing the Heal or Mask frame this way
			// also clears that mask.
			_calibrationFrames.RemoveAt(ind);
			Init();
		}

		/// <summary>
		/// Getter for calibration frames
		/// </summary>
		/// <returns>Calibration Frames</returns>
		public ICalibrationFrame[] GetCalFrames()
		{
			// A new array, but its elements are the live frame objects.
			var res = _calibrationFrames.ToArray();
			return res;
		}

		/// <summary>
		///     Gets the mmode.
		/// </summary>
		/// <value>
		///     The mmode.
		/// </value>
		public Mmode Mmode => _mmode;

		/// <summary>
		///     Gets the frames count.
		/// </summary>
		/// <value>
		///     The frames count.
		/// </value>
		public int FramesCount => _calibrationFrames?.Count ?? 0;

		/// <summary>
		///     Sets or gets self name
		/// </summary>
		public string Name
		{
			get => _name;
			set => _name = value;
		}

		/// <summary>
		///     Current device position on mmode sensor
		/// </summary>
		public Point Location
		{
			// calibrate does not read this value; it takes its offset as a parameter. Only the
			// copy constructor carries it over.
			get => _location;
			set => _location = value;
		}


		/// <summary>
		///     Implements EldedexSerializable to serialize class to byte array
		/// </summary>
		/// <param name="info"></param>
		public void GetObjectData(MxSerializationInfo info)
		{
			info.AddValue(nameof(_scale), _scale);
			// Box-calibrated frames are written as their pre-box copies, so loading applies the
			// box calibration exactly once.
			info.AddValue(nameof(_calibrationFrames), _calibrationFrames.Select(f => _unboxedFrames.TryGetValue(f, out var unboxed) ? unboxed : f).ToArray());
			info.AddValue(nameof(Name), _name);
			info.AddValue(nameof(Mmode), (int)Mmode);
			info.WriteApplicationVersion();
			if (_boxCalibration != null)
				info.AddValue(nameof(_boxCalibration), _boxCalibration);
			// The mask is written only together with a box calibration.
			if (_boxCalibration != null && _transformationMask != null)
				info.AddValue(nameof(TransformationMask), _transformationMask);
		}

		/// <summary>
		///     Frame Mask for heal operation
		/// </summary>
		public FrameMask HealMask
		{
			get { return _liveFrameMask; }

			// The mask is kept as _liveFrameMask for calibrate and is also written into a Heal
			// frame in the list, so it is saved with the calibration. The tables are not
			// invalidated, because smoothing is applied after the lookup.
			set
			{
				if (value == null)
				{
					_liveFrameMask = null;
					if (_healFrame != null)
					{
						_calibrationFrames.Remove(_healFrame);
						_healFrame = null;
					}
				}
				else
				{
					if ((value.Width != Size.Width) || (value.Height != Size.Height))
						throw new MxWrongFrameSizeException("HealMask");
					_liveFrameMask = new FrameMask(value);

					// add mask as calibration frame
					if (_healFrame == null)
					{
						_healFrame = new CalibrationFrame(
							Size,
							// ReSharper disable once PossibleNullReferenceException
							new ushort[Size.Width*Size.Height],
							1,
							CalibrationFrameType.Heal,
							1.0,
							new GainDelay { Delay = 1, Gain = 1 }
						);
                        
						_calibrationFrames.Add(_healFrame);
					}
				

					// Every cell is rewritten with the mask inverted, as Init inverts it back on load.
					for (var xIndex = 0; xIndex < _healFrame.Width; xIndex++)
					{
						for (var yIndex = 0; yIndex < _healFrame.Height; yIndex++)
						{
							// Masked cells are written as 0 and unmasked cells as 1.
							_healFrame.Set(xIndex,yIndex,(_liveFrameMask.Get(xIndex, yIndex) ? (ushort)0 : (ushort)1));
						}
					}
				}
			}
		}
		
		/// <summary>
		///     Frame Mask of active sensor cells
		/// </summary>
		public FrameMask ActiveMask
		{
			get { return _activeFrameMask; }

			// Same scheme as HealMask, except that the Mask frame stores the bits as they are,
			// with set cells written as 1.
			set
			{
				if (value == null)
				{
					_activeFrameMask = null;
					if (_activeFrame != null)
					{
						_calibrationFrames.Remove(_activeFrame);
						_activeFrame = null;
					}
				}
				else
				{
					if ((value.Width != Size.Width) || (value.Height != Size.Height))
						throw new MxWrongFrameSizeException("ActiveMask");
					_activeFrameMask = new FrameMask(value);

					// add mask as calibration frame
					if (_activeFrame == null)
					{
						_activeFrame = new CalibrationFrame(
							Size,
							// ReSharper disable once PossibleNullReferenceException
							new ushort[Size.Width*Size.Height],
							1,
							CalibrationFrameType.Mask,
							1.0,
							new GainDelay { Gain = 1, Delay = 1 }
						);
                        
						_calibrationFrames.Add(_activeFrame);
					}
				

					for (var yIndex = 0; yIndex < _activeFrame.Height; yIndex++)
					for (var xIndex = 0; xIndex < _activeFrame.Width; xIndex++)
					{
						_activeFrame.Set(xIndex,yIndex,(_activeFrameMask.Get(xIndex, yIndex) ? (ushort)1 : (ushort)0));
					}
				}
			}
		}




		public CalibrationFrame AreaFrame
		{
			get { return (CalibrationFrame)_areaFrame; }

			set
			{
				if (value == null)
				{
					_areaFrame = null;
					if (_areaFrame != null)
					{
						_calibrationFrames.Remove(_areaFrame);
						_areaFrame = null;
					}
				}
				else
				{
					// A frame whose size differs from the sensor's is rejected before any cell is
					// copied.
					if ((value.Width != Size.Width) || (value.Height != Size.Height))
						throw new MxWrongFrameSizeException("AreaInFrame");

					if (_areaFrame == null)
					{
						_areaFrame = new CalibrationFrame(
							Size,
							// ReSharper disable once PossibleNullReferenceException
							new ushort[Size.Width*Size.Height],
							100,
							CalibrationFrameType.Area,
							999.0,
							new GainDelay { Delay = 1, Gain = 1 }
						);
                        
						for (var xIndex = 0; xIndex < _areaFrame.Width; xIndex++)
						{
							for (var yIndex = 0; yIndex < _areaFrame.Height; yIndex++)
							{
								_areaFrame.Set(xIndex, yIndex, value.Get(xIndex, yIndex));
							}
						}
						_calibrationFrames.Add(_areaFrame);
					}
					else
					for (var xIndex = 0; xIndex < _areaFrame.Width; xIndex++)
					{
						for (var yIndex = 0; yIndex < _areaFrame.Height; yIndex++)
						{
							_areaFrame.Set(xIndex, yIndex, value.Get(xIndex, yIndex));
						}
					}

					

				}
			}
		}



		/// <summary>
		/// Multiplies each psi value by the area cell at loc + (x, y) divided by AreaFrame.Scale,
		/// in place. Example: area 250 at scale 100 and value 400 give 1000.
		/// </summary>
		public void CalculateForce(IDataFrame dest, Point loc)
		{
			var frm1 = dest;
			for (var y = 0; y < dest.Height; ++y)
				for (var x = 0; x < dest.Width; ++x)
					frm1.Set(x,y,(ushort)((AreaFrame.Get(loc.X + x,  loc.Y + y) * frm1.Get(x, y))/AreaFrame.Scale));
			frm1.Units = BrisaVoDataUnits.LbF;
		}



		/// <summary>
		/// Multiplies every cell by one area value and truncates the result. Scale is left as it
		/// is.
		/// </summary>
		public void CalculateForce(IDataFrame dest, Point loc, float singleCellArea)
		{
			var frm1 = dest;
			for (var y = 0; y < dest.Height; ++y)
				for (var x = 0; x < dest.Width; ++x)
					frm1.Set(x,y,(ushort)(frm1.Get(x, y) * singleCellArea));
			frm1.Units = BrisaVoDataUnits.LbF;
		}


		/// <summary>
		/// Goes through the copy constructor, so the frames are cloned and the box calibration is
		/// shared.
		/// </summary>
		public ISensorCalibration CloneCalibration()
		{
			ISensorCalibration newCal = new SensorCalibration(this);
			return newCal;
		}




		private ICalibrationFrame _healFrame;
		private ICalibrationFrame _activeFrame;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        
        private Point _location;

		/// <summary>
		/// Merges frame into the Up frame, or adds it as Up frame
		/// </summary>
		/// <param name="frame"></param>
		public void FixZero(IDataFrame frame)
		{
			if ((Size.Width != frame.Width) || (Size.Height != frame.Height))
				throw new MxWrongFrameSizeException("FixZero");
			// Only a baseline stored in the list is merged; the synthesized default baseline is
			// replaced instead.
			if (_calibrationFrames.Contains(_upFrame))
			{
				for (var xIndex = 0; xIndex < Size.Width; xIndex++)
				{
					for (var yIndex = 0; yIndex < Size.Height; yIndex++)
					{
						// Both values are divided by their own Scale, so frames with different
						// scales compare correctly. A cell is only ever raised, and it is rounded
						// by +0.5 and capped at 65535. Example: baseline 12 and frame 15, both at
						// scale 1, give 15.
						var val = _upFrame.Get(xIndex, yIndex)/(double) _upFrame.Scale;
						var frameValue = frame.Get(xIndex, yIndex)/(double)frame.Scale;
						if (frameValue > val)
							_upFrame.Set(xIndex, yIndex, (ushort)Math.Min(65535, (Math.Max(val, frameValue) * _upFrame.Scale + 0.5)));
					}
				}
				_initialized = false;

			}
			else
			{
				// A new frame of type Up at 0 psi, which Init will again pick as the baseline.
				_upFrame = new CalibrationFrame(
					Size,
					// ReSharper disable once PossibleNullReferenceException
					frame.ToArray(),
					frame.Scale,
					CalibrationFrameType.Up,
					0,
					new GainDelay { Delay = 1, Gain = 1 }
				);
				
				_calibrationFrames.Add(_upFrame);
				// Both branches force the tables to be rebuilt.
				_initialized = false;
			}
		}
	}
}
