/*
 * Represents a calibration frame: a data frame tagged with a calibration type, a target psi and an
 * optional creep target psi, which marks it as a special point. Frames are built from a single
 * data frame, from raw pixel arrays, by averaging several frames, from two CSV row layouts, from
 * the binary serialization stream or by copying. The averaging constructor merges pixels as a
 * per-pixel maximum for zero frames and a per-pixel mean for every other type. Binary
 * serialization writes Type, Psi and, only when it is set, CreepTargetPsi after the base frame
 * data, and the serialization constructor reads them back by the same names.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Tools;

namespace BrisaVo.SDK.Calibration
{
    [SerializationGuid("AC28D902-D4D6-474d-9FFA-940F0D6D8752")]
    [SerializationVersion(1)]
    public class CalibrationFrame : Frame, ICalibrationFrame
    {
        private CalibrationFrameType _type;
        private double _psi;
        private double? _creepTargetPsi;

        /// <summary>
        /// Copies size, pixels, scale and gain/delay from the source frame with psi 0, then takes
        /// the source's units, which the chained constructor does not set.
        /// </summary>
        public CalibrationFrame(IDataFrame frame, CalibrationFrameType type)
            : this(
                frame.Size, frame.GetArray(), frame.Scale, type, 0, frame.GainDelay)
        {
            Units = frame.Units;
        }

        public CalibrationFrame(Size size, ushort[] data, double scale, CalibrationFrameType type, double psi)
            : this(size, data, scale, type, psi, GainDelay.Empty)
        {
        }

        /// <summary>
        /// Psi and Scale are assigned after the base frame is built. The timestamp is taken from
        /// the local clock at construction.
        /// </summary>
        public CalibrationFrame(
            Size size,
            ushort[] data,
            double scale,
            CalibrationFrameType type,
            double psi,
            GainDelay gainDelay)
            : base(size, data, DateTime.Now, gainDelay)
        {
            Type = type;
            Psi = psi;
            Scale = scale;
        }

        protected CalibrationFrame(MxSerializationInfo info)
            : base(info)
        {
            Type = (CalibrationFrameType) info.GetInt32("Type");

            Psi = info.GetDouble("Psi");
            // GetNullableDouble covers frames written without a creep target, since GetObjectData
            // omits that key when it is null.
            CreepTargetPsi = info.GetNullableDouble("CreepTargetPsi");
        }

        protected CalibrationFrame(CalibrationFrame frm) : base(frm)
        {
            // Copies the calibration fields but not Timer, Active or Owner, so a copy starts with
            // Active true and no owner.
            Type = frm.Type;
            Psi = frm.Psi;
            CreepTargetPsi = frm.CreepTargetPsi;
        }

        #region Averaging constructors

        /// <summary>
        /// frames must be non-empty, and every frame is expected to have the first frame's width
        /// and height, since pixels are read by the first frame's row-major index. Gain/delay comes
        /// from the argument, not from the frames.
        /// </summary>
        public CalibrationFrame(IDataFrame[] frames, CalibrationFrameType type, double psi, GainDelay gainDelay)
            : base(frames[0].Size, DateTime.Now, gainDelay)
        {
            // Counts the distinct units across all inputs. More than one throws before any pixel
            // is touched.
            if (frames.Select(frm => frm.Units)
                .GroupBy(frmUnits => frmUnits)
                .Count() > 1)
            {
                throw new EldedexException("Cannot average calibration frames with differing units.");
            }

            IDataFrame first = frames[0];

            //copy over type and psi in all cases
            Type = type;
            Psi = psi;
            Units = first.Units;

            // Width, Height and the pixel buffer come from the base frame, which was built with
            // the first frame's size.
            int width = Width;
            int height = Height;
            ushort[] dt = GetArray();
            ushort[][] arrays = frames.Select(frm => frm.GetArray()).ToArray();

            bool isZero = type == CalibrationFrameType.Zero;

            if (isZero)
            {
                // The largest input at each pixel is kept; for example, inputs 3, 7 and 5 at one
                // pixel give 7.
                foreach (ushort[] array in arrays)
                {
                    // Zero calibration only takes the highest a pixel receives
                    for (int y = 0; y < height; y++)
                        for (int x = 0; x < width; x++)
                        {
                            int index = y * width + x;
                            dt[index] = Math.Max(dt[index], array[index]);
                        }
                }
            }
            else
            {
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        // Sums in double, so adding many 16-bit values cannot overflow. For
                        // example, 10, 20 and 30 give 60 / 3 = 20, and ToClampedUInt16 keeps the
                        // result within the ushort range.
                        double sum = 0;

                        int index = y * width + x;
                        foreach (ushort[] array in arrays)
                            sum += array[index];

                        dt[index] = NumericExtensions.ToClampedUInt16(sum / frames.Length);
                    }
                }
            }
        }

        #endregion

        #region Properties

        public CalibrationFrameType Type { get => _type; set => _type = value; }

        public double Psi { get => _psi; set => _psi = value; }

        public double? CreepTargetPsi { get => _creepTargetPsi; set => _creepTargetPsi = value; }

        public double? Timer { get; set; }

        public bool Active { get; set; } = true;

        /// <summary>
        /// True whenever a creep target psi is set, whatever its value.
        /// </summary>
        public bool IsSpecialPoint => CreepTargetPsi.HasValue;

        /// <summary>
        /// The calibration that holds this frame.
        /// </summary>
        public ISensorCalibration Owner { get; set; }

        #endregion

        #region GetObjectData
        public override void GetObjectData(MxSerializationInfo info)
        {
            base.GetObjectData(info);
            info.AddValue("Type", (int) Type);
            info.AddValue("Psi", Psi);

            // Omitting the key when it is null matches the nullable read in the serialization
            // constructor.
            if (CreepTargetPsi.HasValue)
                info.AddValue("CreepTargetPsi", CreepTargetPsi);
        }

        #endregion

        #region From Csv

        /// <summary>
        /// Create a <see cref="CalibrationFrame"/> from a comma delimited row, using the given header indexes.
        /// </summary>
        /// <param name="row">Comma delimited string containing the frame values.</param>
        /// <param name="headers">The column index of each header.</param>
        /// <returns>The generated frame.</returns>
        internal static CalibrationFrame FromCsvRow(string row, Dictionary<string, int> headers)
        {
            string[] values = row.Split(',');

            #region Header variables

            int headerIndex;
            // Each header lookup throws KeyNotFoundException if the column is absent from the
            // header map.
            headerIndex = headers["Type"];
            string typeString = values[headerIndex];
            if (!Enum.TryParse(typeString, true, out CalibrationFrameType type))
                throw new EldedexSerializationException("Cannot parse type string : " + typeString);

            headerIndex = headers["Psi"];
            // double.Parse uses the current culture, so the file's decimal separator must match
            // it.
            double psi = double.Parse(values[headerIndex]);

            headerIndex = headers["Time"];
            DateTime dateTime;
            try
            {
                 // The time column holds ticks, possibly written as a double, and is truncated to
                 // long. A missing, malformed or out-of-range value falls back to
                 // DateTime.MinValue instead of failing the row.
                 dateTime = new DateTime((long)double.Parse(values[headerIndex]));
            }
            catch (Exception)
            {
                dateTime = DateTime.MinValue;
            }
           
            headerIndex = headers["Height"];
            int height = int.Parse(values[headerIndex]);

            headerIndex = headers["Width"];
            int width = int.Parse(values[headerIndex]);

            headerIndex = headers["Scale"];
            double scale = double.Parse(values[headerIndex]);

            // Gain and delay are read by column name through CsvFieldParser rather than by direct
            // index.
            var csvTable = new CsvFieldParser(new CsvHeader(headers), values);
            int delay = csvTable.GetInt("Delay");
            int gain = csvTable.GetInt("Gain");
            GainDelay gainDelay = new GainDelay
            {
                Gain = gain,
                Delay = delay
            };

            #endregion
            ushort[] array = new ushort[width * height];
            headerIndex = headers["SensorPixel"];
            // Pixels sit in width*height consecutive columns in row-major order, starting at the
            // SensorPixel column.
            for (int i = 0; i < array.Length; i++)
            {
                int headerAdjustedIndex = headerIndex + i;
                string valueString = values[headerAdjustedIndex];
                try
                {
                    // Stored values are multiplied back by scale and rounded by Convert.ToUInt16;
                    // for example, "1.25" at scale 100 becomes 125. A product outside the ushort
                    // range throws OverflowException, which is wrapped with the value and its
                    // column.
                    array[i] = Convert.ToUInt16(double.Parse(valueString) * scale);
                }
                catch (Exception e)
                {
                    throw new EldedexException($"Failed to parse value ({valueString}) for index ({headerAdjustedIndex})", e);
                }
            }

            CalibrationFrame frame = new CalibrationFrame(new Size(width, height), array, scale, type, psi, gainDelay);

            frame.CreepTargetPsi = csvTable.GetNullableDouble("CreepTargetPsi");
            frame.TimeStamp = dateTime;

            // Any scale other than 1 (within 0.00001) marks the frame as microsiemens. Scale 1
            // leaves the units the constructor chain set.
            if (Math.Abs(frame.Scale - 1) > 0.00001)
                frame.Units = BrisaVoDataUnits.uS;

            return frame;
        }

        #endregion

        /// <summary>
        /// Reads a row written by the frame CSV serializer; the header keys are upper-cased column
        /// names. Values are multiplied back by the scale, except for raw and mask frames, which
        /// are written unscaled.
        /// </summary>
        internal static CalibrationFrame FromString(string row, Dictionary<string, int> headers)
        {
            string[] values = row.Split(',');
            string typeString = values[headers["CALIBRATIONTYPE"]];
            if (!Enum.TryParse(typeString, true, out CalibrationFrameType type))
                throw new EldedexSerializationException("Cannot parse type string : " + typeString);

            int width = int.Parse(values[headers["WIDTH"]]);
            int height = int.Parse(values[headers["HEIGHT"]]);
            double scale = double.Parse(values[headers["SCALE"]]);
            var gainDelay = new GainDelay { Gain = int.Parse(values[headers["GAIN"]]), Delay = int.Parse(values[headers["DELAY"]]) };
            // Scale counts as 1 when it is within 0.00001 of it. For example, at scale 100 a cell
            // "3" gives 3 in a mask row but 300 in an area row.
            bool unscaled = type == CalibrationFrameType.Mask || Math.Abs(scale - 1) <= 0.00001;

            ushort[] array = new ushort[width * height];
            // Pixel columns start at the M_1_1 header and run for width*height columns in
            // row-major order.
            int first = headers["M_1_1"];
            for (int i = 0; i < array.Length; i++)
                array[i] = Convert.ToUInt16(double.Parse(values[first + i]) * (unscaled ? 1 : scale));

            var frame = new CalibrationFrame(new Size(width, height), array, scale, type, double.Parse(values[headers["TARGETPSI"]]), gainDelay)
            {
                TimeStamp = new DateTime(long.Parse(values[headers["TIMECODE"]]))
            };
            // An empty or unparsable creep target cell leaves CreepTargetPsi null instead of
            // failing the row.
            if (double.TryParse(values[headers["CREEPTARGETPSI"]], out double creepTargetPsi))
                frame.CreepTargetPsi = creepTargetPsi;
            if (Math.Abs(frame.Scale - 1) > 0.00001)
                frame.Units = BrisaVoDataUnits.uS;

            return frame;
        }

        public override IDataFrame Clone()
        {
            IDataFrame frame = new CalibrationFrame(this);
            return frame;
        }

        public override string ToString()
        {
            string description =
                $"Calibration frame of type={Type}, Gain={Gain}, Delay={Delay}, Psi={Psi}, Units={Units}";
            string retStr = description;
            return retStr;
        }

        #region Sensor Positioning
        /// <summary>
        /// Cuts the region at the given location and size into a new frame.
        /// </summary>
        public virtual CalibrationFrame applyOffsetAndCut(Point location, Size size)
        {
            CalibrationFrame frame;
            // A full-size cut at the origin returns this frame itself, not a copy, so later
            // changes to the result also change the source.
            if (location.X == 0 && location.Y == 0 && size.Width == Width && size.Height == Height)
            {
                frame = this;
            }
            else
            {
                if (location.Y < 0 || location.Y + size.Height > Height || location.Y < 0 || location.X + size.Width > Width)
                {
                    throw new MxWrongFrameSizeException(
                        $"Sensor size/position '{size.Height},{size.Width}' @{location.X},{location.Y} does not fit into screen size '{Height},{Width}'"
                    );
                }

                ushort[] currentValues = GetArray();
                
                // The cut frame gets type Area, scale 100.0, psi 999 and gain and delay of 1,
                // whatever this frame's values are. Only the pixels come from the source.
                CalibrationFrame newCalibrationFrame = new CalibrationFrame(
                    size,
                    new ushort[size.Width * size.Height],
                    100.0,
                    CalibrationFrameType.Area,
                    999,
                    new GainDelay{ Delay=1,Gain=1});

                // Copies pixels without rescaling. For example, cutting at (2,1) from a 10-wide
                // frame fills target (0,0) from source index 1*10+2 = 12.
                for (int y = 0; y < size.Height; y++)
                    for (int x = 0; x < size.Width; x++)
                        newCalibrationFrame.Set(x, y, currentValues[(location.Y + y) * Width + (location.X + x)]);

                frame = newCalibrationFrame;
            }
            return frame;
        }

        /// <summary>
        /// Returns false if any value is zero
        /// </summary>
        public  bool isEmpty() {

            // Returns at the first zero pixel. A frame with no pixels returns true.
            foreach(ushort currentValues in GetArray()) { if (currentValues == 0) return false; }
            return true;
        }
        #endregion Sensor Positioninng

    }
}
