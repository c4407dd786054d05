/*
 * Turns a sensor calibration into CSV lines, yielded lazily one at a time. Serialize picks the
 * output form from the runtime type: a calibration set is written as a header block followed by
 * one row per frame, and a single calibration is written as its image size followed by one block
 * per position. Each position's block is produced by calling Serialize again.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using BrisaVo.SDK.Calibration.Sensor;
using BrisaVo.SDK.Tools.Csv;

namespace BrisaVo.SDK.Calibration.Serializers.SensorCalibrations
{
    public partial class SensorCalibrationCsvSerializer
    {
        /// <summary>
        /// Each branch yields nothing when its cast fails, so only the branch that matches the
        /// object's type adds lines.
        /// </summary>
        public IEnumerable<string> Serialize(ISensorCalibration cal)
        {
            foreach (var s in SerializeCalibrationSet(cal as SensorCalibrationSet))
            {
                yield return s;
            }

            foreach (var s in SerializeCalibrationLines(cal as SensorCalibration))
            {
                yield return s;
            }
        }
        private IEnumerable<string> SerializeCalibrationSet(ISensorCalibrationSet cal)
        {
            if (cal == null) yield break;

            var cals = SortFrames((IList<ICalibrationFrame>)cal.GetCalFrames());
            // A set with no frames produces no lines at all, not even the marker or header.
            if (cals.Count == 0) yield break;
            var first = cals[0];

            yield return StringPool.GetString(-854586208);
            yield return csvWriter.Combine(new object[] { "Name", cal.Name });
            yield return csvWriter.Combine(new object[] { "Time Stamp", first.TimeStamp });
            yield return csvWriter.Combine(new object[] { "Header", StringPool.GetString(-854588574), frameCsvSerializer.GetHeader(first, null) });

            yield return string.Empty;

            for (int i=0; i < cals.Count; i++)
            {
                // Offset in seconds from the first sorted frame; a TimeSpan tick is 100 ns, so
                // 25,000,000 ticks gives 2.5.
                var o = (cals[i].TimeStamp - first.TimeStamp).Ticks / 1e7;
                yield return csvWriter.Combine(new object[] { i, o, frameCsvSerializer.Serialize(cals[i], null, false) });
            }
        }
        private IEnumerable<string> SerializeCalibrationLines(ISensorCalibration cal)
        { 
            if (cal == null) yield break;
            yield return StringPool.GetString(-854588599);
            yield return csvWriter.Combine(new object[] { "Image Size", cal.Size.Width, cal.Size.Height });
            foreach (var p in cal.Calibrations)
            {
                yield return csvWriter.Combine(new object[] { "Position", p.Location.X, p.Location.Y });

                // Each position's nested calibration lines go between its Position row and its End
                // line.
                foreach (var s in Serialize(p))
                {
                    yield return s;
                }
                yield return "End";
            }
        }
    }
}
