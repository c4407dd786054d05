/*
 * Combines calibration parts, each placed at an offset inside one working grid of calSize cells,
 * into a single calibration that converts whole frames. AddCalibration flattens nested sets,
 * records each part's location, and merges the part's heal mask, active mask and area frame into
 * set-wide frames. Initialize builds one lookup table per cell by averaging the tables of every
 * part that covers it, and calibrate runs it lazily before mapping each frame value through those
 * tables. Adding a part or calling FixZero clears the built flag, so the next calibrate rebuilds
 * the tables. The mask and area-frame setters push the matching cut-out piece back down to each
 * part.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using BrisaVo.SDK.Calibration.RawToUsConverters;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Calibration.Sensor {
    [SerializationVersion(1)]
    [SerializationGuid("CB4A50AC-1AE4-4892-80AE-9A7FD5C8A3EA")]
    public class SensorCalibrationSet : IMxSerializable, ISensorCalibrationSet {
        /// <summary>
        /// One table per cell, stored row-major at y*Width+x; for example, on a 4x3 grid, cell
        /// (2,1) uses slot 6. A slot stays null where no part covers the cell.
        /// </summary>
        readonly ushort[][] rawToUsCache;
        private readonly Size calSize;
        /// <summary>
        /// Cleared whenever parts or zero offsets change; calibrate checks it and rebuilds the
        /// tables when it is false.
        /// </summary>
        private bool rawToUsCacheInited;
        private readonly List<ISensorCalibration> calibrations;
        private FrameMask healMask;
        private CalibrationFrame areaFrame;
        private FrameMask activeMask;
        
        /// <summary>
        /// The setters receive null while no parts exist yet, so they only clear the set-wide
        /// fields.
        /// </summary>
        public SensorCalibrationSet(Size calSize) {
            calibrations = new List<ISensorCalibration>();
            this.calSize = calSize;
            rawToUsCache = new ushort[calSize.Width*calSize.Height][];
            HealMask = null;
            ActiveMask = null;
            AreaFrame = null;
        }

        /// <summary>
        /// Locations are stored apart from the calibrations and are reassigned by index, so
        /// calPositions needs at least as many entries as calibrationsArray. The parts are restored
        /// before the masks because the mask setters push pieces into every part. Absent mask or
        /// area names yield null, and the tables are left unbuilt until the first calibrate.
        /// </summary>
        protected SensorCalibrationSet(MxSerializationInfo info) {
            var points = new List<Point>((info.GetValue("calPositions") as Point[])); 
            var calsArray = (ISensorCalibration[])info.GetValue("calibrationsArray");
            this.calibrations = new List<ISensorCalibration>();
            for (int i = 0; i < calsArray.Length; i++) {
                var value = calsArray[i];
                value.Location = points[i];
                this.calibrations.Add(value);
            }
            this.calSize = (Size)info.GetValue(nameof(this.calSize));
            this.HealMask = info.ContainsName(nameof(this.healMask)) ? (FrameMask)info.GetValue(nameof(this.healMask)) : null;
            this.ActiveMask = info.ContainsName(nameof(this.activeMask)) ? (FrameMask)info.GetValue(nameof(this.activeMask)) : null;
            this.AreaFrame = info.ContainsName(nameof(this.areaFrame)) ? (CalibrationFrame)info.GetValue(nameof(this.areaFrame)) : null;
            rawToUsCache = new ushort[calSize.Width*calSize.Height][];
        }

        /// <summary>
        /// A set sized exactly to the single part, with the part placed at the origin.
        /// </summary>
        public SensorCalibrationSet(ISensorCalibration calibration) : this(calibration.Size) {
            AddCalibration(calibration, new Point());
        }
        /// <summary>
        /// The masks are copied into new FrameMask objects, while the area frame reference is
        /// shared. The masks are set before any part is added, so the setters reach no parts; the
        /// cloned parts keep their own masks.
        /// </summary>
        protected SensorCalibrationSet(SensorCalibrationSet cal) : this(cal.calSize) {
            if (cal.HealMask != null) {
                HealMask = new FrameMask(cal.HealMask.Size);
                FrameMask.Copy(cal.HealMask, HealMask);
            } else {
                HealMask = null;
            }
            if (cal.ActiveMask != null) {
                ActiveMask = new FrameMask(cal.ActiveMask.Size);
                FrameMask.Copy(cal.ActiveMask, ActiveMask);
            } else {
                ActiveMask = null;
            }
            if (cal.AreaFrame != null) {
                AreaFrame = cal.AreaFrame;
            }
            for (int i = 0; i < cal.calibrations.Count; i++) {
                calibrations.Add((SensorCalibration) cal.calibrations[i].CloneCalibration());
            }
            
        }

        public IList<ISensorCalibration> Calibrations => calibrations;

        /// <summary>
        /// Builds a new list on every call, so editing it does not move any part.
        /// </summary>
        public IList<Point> Locations => calibrations.Select(c => c.Location).ToList();

        /// <summary>
        /// A nested set is flattened: each of its parts lands at its own location plus p. For
        /// example, a part at (2,0) inside a set added at (4,1) lands at (6,1). Negative
        /// coordinates are not checked.
        /// </summary>
        public void AddCalibration(ISensorCalibration cal, Point p) {
            // Throws when the part overflows in either direction.
            if (p.Y + cal.Size.Height > Size.Height || p.X + cal.Size.Width > Size.Width )
                throw new EldedexException(
                    string.Format("Sensor Size ({0},{1}) and location (({2},{3})) do not fit to working size.",
                        cal.Size.Width, cal.Size.Height, p.X, p.Y));
            // Anything that is neither a SensorCalibration nor a SensorCalibrationSet fails at the
            // cast below. Each flattened part is checked again against the working size in
            // AddCalibrationPart.
            if (cal is SensorCalibration) {
                AddCalibrationPart(cal, p);
            } else {
                var st = (SensorCalibrationSet) cal;
                foreach (var c in st.Calibrations) {
                    var pt = c.Location;
                    AddCalibrationPart(c, new Point(pt.X+p.X, pt.Y + p.Y));
                }
            }
        }

        /// <summary>
        /// Invalidates the tables and merges this part's masks and area frame right away, so the
        /// set-wide frames reflect the part before Initialize runs.
        /// </summary>
        private void AddCalibrationPart(ISensorCalibration cal, Point p) {
            if (p.Y + cal.Size.Height > Size.Height || p.X + cal.Size.Width > Size.Width)
                throw new EldedexException(
                    string.Format("Sensor Size ({0},{1}) and location (({2},{3})) do not fit to working size.",
                        cal.Size.Width, cal.Size.Height, p.X, p.Y));
            cal.Location = p;
            calibrations.Add(cal);
            rawToUsCacheInited = false;
            AddCalibHealMask(cal, p);
            AddCalibAreaFrame(cal, p);
        }

        /// <summary>
        /// Each set-wide mask is created at full set size when the first part that carries one
        /// arrives. Later parts overwrite the cells where they overlap earlier ones.
        /// </summary>
        private void AddCalibHealMask(ISensorCalibration cal, Point p) {
            if (cal.HealMask != null) {
                if (healMask == null) {
                    healMask = new FrameMask(Size);
                }
                for (int x = 0; x < cal.Size.Width; x++) {
                    for (int y = 0; y < cal.Size.Height; y++) {
                        healMask.Set(x + p.X, y + p.Y, cal.HealMask.Get(x, y));
                    }
                }
            }
            if (cal.ActiveMask != null) {
                if (activeMask == null) {
                    activeMask = new FrameMask(Size);
                }
                for (int x = 0; x < cal.Size.Width; x++) {
                    for (int y = 0; y < cal.Size.Height; y++) {
                        activeMask.Set(x + p.X, y + p.Y, cal.ActiveMask.Get(x, y));
                    }
                }
            }
        }

        /// <summary>
        /// An empty list yields null, which UsToPsi maps to 0. A single table is returned as is,
        /// not copied. Otherwise the result is as long as the longest table, and each index
        /// averages only the tables long enough to hold it. For example, [10,20,30] and [11,21]
        /// give [11,21,30].
        /// </summary>
        private UInt16[] GetAverageArray(List<ushort[]> rawToUsCellCache) {
            if (rawToUsCellCache.Count == 0)
                return null;
            if (rawToUsCellCache.Count == 1)
                return rawToUsCellCache[0];
            else {
                var sumArray =
                    new UInt16[rawToUsCellCache.Max(x => x.Length)];
                
                for (int i = 0; i < sumArray.Length; i++) {
                    var sum = 0;
                    int count = 0;
                    foreach (var cac in rawToUsCellCache.Where(x => x.Length > i)) {
                        sum += cac[i];
                        ++count;
                    }
                    // Adding 0.5 before the truncating cast rounds halves up for these
                    // non-negative sums: (20+21)/2 = 20.5 becomes 21.
                    sumArray[i] = (UInt16) (sum/(Double)count+0.5);
                }

                return sumArray;
            }
        }

        /// <summary>
        /// The rectangle is half-open, so a part of width 4 at x=2 covers x = 2 to 5 only.
        /// </summary>
        private bool isCalibRect(ISensorCalibration cal, Point p, Point c) {
            var rect = new Rectangle(p, cal.Size);
            return c.X >= rect.Left && c.X < rect.Right && c.Y >= rect.Top &&
                   c.Y < rect.Bottom;
        }

        public override string ToString() {
            var b = new StringBuilder();
            foreach (var calibration in this.calibrations) {
                b.AppendFormat("[{0},{1}]", calibration.Name, calibration.Location);
            }
            return b.ToString();
        }

        /// <summary>
        /// Gathers the table of every part whose rectangle holds the point. Each part is cast to
        /// SensorCalibration and queried with the point and its own location passed through
        /// PointOffsets.Bypass.
        /// </summary>
        private List<ushort[]> getCalibrationsFromPoint(Point pointer) {
            var result = new List<UInt16[]>();
            foreach (var cal in calibrations) {
                var loc = cal.Location;
                if (isCalibRect(cal, loc, pointer)) {
                    var point = ((SensorCalibration) cal).CalcUsToPsi(PointOffsets.Bypass(pointer, loc));
                    result.Add(point);
                }
            }
            return result;
        }

        /// <summary>
        /// Does nothing while the tables are already built. After filling every cell, it re-merges
        /// all parts' masks and area frames in list order, so on overlap the last part added wins.
        /// </summary>
        public void Initialize() {
            if (rawToUsCacheInited)
                return;

            for (int x = 0; x < calSize.Width; x++) {
                for (int y = 0; y < calSize.Height; y++) {
                    var cals = getCalibrationsFromPoint(new Point(x, y));
                    rawToUsCache[y*Size.Width + x] = GetAverageArray(cals);
                }
            }
            foreach (var calibration in calibrations) {
                AddCalibHealMask(calibration, calibration.Location);
                AddCalibAreaFrame(calibration, calibration.Location);
            }
            rawToUsCacheInited = true;
        }

        /// <summary>
        /// The area frame is built for the first calibration that has one; every calibration with
        /// one copies its area values in at p.
        /// </summary>
        private void AddCalibAreaFrame(ISensorCalibration cal, Point p) {
            if (cal.AreaFrame != null) {
                if (areaFrame == null) {
                    areaFrame = new CalibrationFrame(Size, new ushort[Size.Width*Size.Height], 100, CalibrationFrameType.Area, 999);
                }
                for (int x = 0; x < cal.Size.Width; x++) {
                    for (int y = 0; y < cal.Size.Height; y++) {
                        areaFrame.Set(x + p.X, y + p.Y, cal.AreaFrame.Get(x, y));
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0 for uncovered cells. When the input value is past the end of the table, the
        /// table is replaced with the SequenceExtender result and the lookup is retried until it is
        /// long enough. Any exception is printed to the console and gives 0.
        /// </summary>
        private ushort UsToPsi(Point point, ushort us) {
            try {
                var ind = point.Y*Size.Width + point.X;
                var array = rawToUsCache[ind];
                if (array == null) return 0;
                if (us < array.Length) return array[us];
                // Stored back into the slot, so the longer table serves later lookups for this
                // cell.
                rawToUsCache[ind] = new SequenceExtender().ExtendSequence(array, us);
                return UsToPsi(point, us);
            }
            catch (Exception e) {
                Console.WriteLine(e);
                return 0;
            }
        }
        

        /// <summary>
        /// Uses the origin as the frame's placement in the set.
        /// </summary>
        public void calibrate(IDataFrame frm) {
            calibrate(frm, new Point(0,0));
        }

        /// <summary>
        /// Rewrites the values of the array returned by GetArray in place, pairing each frame cell
        /// with loc through PointOffsets.Bypass. Heal-mask smoothing runs only after every value
        /// has been converted.
        /// </summary>
        public void calibrate(IDataFrame frame, Point loc) {
            if (!rawToUsCacheInited) {
                Initialize();
            }
            var h = frame.Height;
            var w = frame.Width;
            var arr = frame.GetArray();
            for (int y = 0; y < h; y++) {
                for (int x = 0; x < w; x++) {
                    var us = arr[y * w + x];
                    var t = UsToPsi(PointOffsets.Bypass(loc, x, y), us);
                    arr[y*w + x] = t;
                }
            }
            if (HealMask != null) {
                new FrameSmoother().SmoothMaskedPixels(HealMask, frame);
            }
            // Marks the frame as PSI at scale 100 only once the conversion has finished.
            frame.Scale = 100;
            frame.Units = BrisaVoDataUnits.PSI;
        }

        public Size Size => this.calSize;

        /// <summary>
        /// The getter gives an empty string with no parts, the part's own name with one part, and
        /// "combined" otherwise. The setter renames only the first part.
        /// </summary>
        public string Name {
            get {
                switch (calibrations.Count) {
                    case 0:
                        return string.Empty;
                    case 1:
                        return calibrations[0].Name;
                    default:
                        return "combined";
                }
            }
            set {
                if (calibrations.Count > 0) calibrations[0].Name = value;
            }
        }

        public ISensorCalibration CloneCalibration() {
          return new SensorCalibrationSet(this);
        }

        /// <summary>
        /// (x, y) is in the set's coordinates; the part that holds the point converts it.
        /// </summary>
        public ushort PsiToUs(int x, int y, double psi, bool isUp) {
            // First throws when no part holds the point. With overlapping parts, the earliest one
            // added is used. Contains is half-open, like isCalibRect.
            var cal = calibrations.First(c => new Rectangle(c.Location, c.Size).Contains(x, y));
            return cal.PsiToUs(x - cal.Location.X, y - cal.Location.Y, psi, isUp);
        }

        /// <summary>
        /// Null clears the mask on every part. Any other value must match the set size exactly;
        /// each part then receives its cut-out region, and a part whose region is empty keeps
        /// whatever mask it had before.
        /// </summary>
        public FrameMask HealMask {
            get {
                return healMask;
            }
            set {
                if (value == null) {
                    foreach (var cal in Calibrations) {
                        cal.HealMask = null;
                    }
                    healMask = null;
                } else {
                    if (value.Width != Size.Width || value.Height != Size.Height) {
                        throw new MxWrongFrameSizeException("healMask size");
                    }
                    healMask = value;
                    foreach (var cal in Calibrations) {
                        var m = value.applyOffsetAndCut(cal.Location, cal.Size);
                        if (!m.isEmpty()) {
                            cal.HealMask = m;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same rules as HealMask: null clears every part, the size must match, and
        /// parts with an empty region are left unchanged.
        /// </summary>
        public CalibrationFrame AreaFrame {
            get {
                return areaFrame;
            }
            set {
                if (value == null) {
                    foreach (var cal in Calibrations) {
                        cal.AreaFrame = null;
                    }
                    areaFrame = null;
                } else {
                    if (value.Width != Size.Width || value.Height != Size.Height) {
                        throw new MxWrongFrameSizeException("AreaFrame size");
                    }
                    areaFrame = value;
                    foreach (var cal in Calibrations) {
                        var m = value.applyOffsetAndCut(cal.Location, cal.Size);
                        if (!m.isEmpty()) {
                            cal.AreaFrame = m;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each value is scaled by the area cell at loc plus (x,y), divided by the area scale; for
        /// example, 200 with area 150 at scale 100 gives 300. AreaFrame must be set before this is
        /// called.
        /// </summary>
        public void CalculateForce(IDataFrame dest, Point loc) {
            for (int y = 0; y < dest.Height; y++) {
                for (int x = 0; x < dest.Width; x++) {
                    dest.Set(x, y, (ushort) (AreaFrame.Get(loc.X + x, loc.Y + y)*dest.Get(x, y)/AreaFrame.Scale));
                }
            }
            dest.Units = BrisaVoDataUnits.LbF;
        }

        /// <summary>
        /// Ignores loc and the area frame and multiplies every cell by one area; for example, 120
        /// with an area of 0.5 gives 60, and the ushort cast drops any fraction.
        /// </summary>
        public void CalculateForce(IDataFrame dest, Point loc, float singleCellArea) {
            for (int y = 0; y < dest.Height; y++) {
                for (int x = 0; x < dest.Width; x++) {
                    dest.Set(x, y, (ushort)(dest.Get(x, y) * singleCellArea));
                }
            }

            dest.Units = BrisaVoDataUnits.LbF;
        }

        /// <summary>
        /// Follows the same rules as HealMask for a null value, the size check and parts with an
        /// empty region.
        /// </summary>
        public FrameMask ActiveMask {
            get {
                return activeMask;
            }
            set {
                if (value == null) {
                    foreach (var cal in Calibrations) {
                        cal.ActiveMask = null;
                    }
                    activeMask = null;
                } else {
                    if (value.Width != Size.Width || value.Height != Size.Height) {
                        throw new MxWrongFrameSizeException("healMask size");
                    }
                    activeMask = value;
                    foreach (var cal in Calibrations) {
                        var m = value.applyOffsetAndCut(cal.Location, cal.Size);
                        if (!m.isEmpty()) {
                            cal.ActiveMask = m;
                        }
                    }
                }
            }                  
        }

        /// <summary>
        /// The locations go out separately as calPositions, which the deserializing constructor
        /// reassigns by index. The mask and area names match the nameof keys that the constructor
        /// reads.
        /// </summary>
        public void GetObjectData(MxSerializationInfo info) {
            info.AddValue("calibrationsArray", calibrations.ToArray());
            info.AddValue("calPositions", calibrations.Select(x => x.Location).ToArray());
            info.AddValue("calSize", calSize);
            info.AddValue("sensorName", Name);
            info.AddValue("healMask", HealMask);
            info.AddValue("activeMask", ActiveMask);
            info.AddValue("areaFrame", AreaFrame);
        }

        /// <summary>
        /// ind counts through the frames of all parts in list order, as GetCalFrames returns them.
        /// For example, with parts holding 3 and 2 frames, ind 4 is frame 1 of the second part. A
        /// part is dropped once its last frame is removed, and an out-of-range ind does nothing.
        /// </summary>
        public void removeFrame(int ind) {
            var frameCnt = 0;
            int i;
            for (i = 0; i < Calibrations.Count; i++) {
                var sensorCalibration = Calibrations[i];
                if (frameCnt + sensorCalibration.GetCalFrames().Length > ind) {
                    sensorCalibration.removeFrame(ind - frameCnt);
                    if (sensorCalibration.GetCalFrames().Length == 0) {
                        Calibrations.RemoveAt(i);
                    }
                    break; //because Length was changed
                } else {
                    frameCnt += sensorCalibration.GetCalFrames().Length;
                }
            }
        }

        /// <summary>
        /// Frames already at set size pass through unchanged. A smaller part frame is copied into a
        /// new set-sized frame at the part's location, and the cells outside the part stay 0.
        /// Frames other than Heal, Mask and CreepV2 must all share the first such frame's scale
        /// (within 0.0001) and units, or an exception is thrown.
        /// </summary>
        public ICalibrationFrame[] GetCalFrames() {
            var frames = new List<ICalibrationFrame>();
            double scale = double.NaN;
            var units = BrisaVoDataUnits.RAW;
            foreach (var sensorCalibration in this.calibrations) {
                var loc = sensorCalibration.Location;
                var calFrames = sensorCalibration.GetCalFrames();
                foreach (var frame in calFrames) {
                    ICalibrationFrame item;
                    if (this.Size.Equals(new Size(frame.Width, frame.Height))) {
                        item = frame;
                    } else {
                        if (frame.Type != CalibrationFrameType.Heal && frame.Type != CalibrationFrameType.Mask && frame.Type != CalibrationFrameType.CreepV2) {
                            if (double.IsNaN(scale)) {
                                scale = frame.Scale;
                                units = frame.Units;
                            }
                            if (Math.Abs(scale - frame.Scale) > 0.0001) {
                                throw new EldedexSerializationException(string.Format("Scales are different: {0}, {1}. Probably calibration was read from wrong DataSource or FileSet.", scale, frame.Scale));
                            }
                            // Snaps every frame to exactly the first frame's scale, so tiny
                            // differences within the tolerance vanish.
                            frame.Scale = scale;
                            if (units != frame.Units) {
                                throw new EldedexSerializationException("Units are different.");
                            }
                        }

                        item = new CalibrationFrame(this.Size, new ushort[this.Size.Width * this.Size.Height], frame.Scale, frame.Type, frame.Psi, frame.GainDelay) { Units = frame.Units };
                        for (int index1 = 0; index1 < frame.Width; ++index1)
                        {
                            for (int index2 = 0; index2 < frame.Height; ++index2)
                                item.Set(index1 + loc.X, index2 + loc.Y, frame.Get(index1, index2));
                        }
                    }
                    frames.Add(item);
                }
            }
            return frames.ToArray();
        }

        /// <summary>
        /// Only stored here; AddCalibration reads it when this set is nested inside another set.
        /// </summary>
        private Point location;
        public Point Location { get => location; set => location = value; }


        /// <summary>
        /// Hands each part the region of frame that lies under it, then clears the built flag so
        /// the next calibrate rebuilds the tables from the new zeros.
        /// </summary>
        public void FixZero(IDataFrame frame) {
            var pc = new FrameOffsetter();
            foreach (var calibration in Calibrations) {
                var off = pc.ApplyOffsetAndCut(frame, calibration.Location, calibration.Size);
                calibration.FixZero(off);
            }
            rawToUsCacheInited = false;
        }
    }
}
