/*
 * Turns sensor calibration data into CSV text lines that are produced lazily as the sequence is
 * enumerated. The public Serialize picks an overload by runtime type. A set writes its size, then
 * for each location a location line, that location's calibration block and an end marker. A single
 * calibration writes its name, its start time, a column header and one row per calibration frame.
 * The writer field joins values into one line, and the serializer field supplies each frame's
 * header and cells.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using BrisaVo.SDK.Tools;
using BrisaVo.SDK.Calibration.Sensor;

namespace BrisaVo.SDK.Calibration
{
    internal partial class SensorCalibrationCsvSerializer
    {
        public IEnumerable<string> Serialize(object calibration)
        {
            // Both casts are tried, and the one that fails passes null, which yields nothing, so
            // an object of neither type produces an empty sequence.
            foreach (var format in Serialize(calibration as SensorCalibrationSet))
                yield return format;
            foreach (var format in Serialize(calibration as SensorCalibration))
                yield return format;
        }

        private IEnumerable<string> Serialize(SensorCalibrationSet set)
        {
            if (set == null)
            {
                yield break;
            }
            yield return "##Calibration set";
            yield return writer.Combine(
                "Size", set.Size.Width,
                set.Size.Height
            );
            // Locations is read at the same index as Calibrations, so each calibration is paired
            // with the location at its position.
            for (int i = 0; i < set.Calibrations.Count; i++)
            {
                yield return writer.Combine(
                    "Loc#", set.Locations[i].X,
                    set.Locations[i].Y
                );
                foreach (var format in Serialize(set.Calibrations[i]))
                    yield return format;
                yield return "##Loc done";
            }
        }

        private IEnumerable<string> Serialize(SensorCalibration set)
        {
            if (set == null)
            {
                yield break;
            }
            var calFrames = set.GetCalFrames();
            // A calibration with no frames is skipped entirely, including its name header.
            if (calFrames.Length == 0)
            {
                yield break;
            }
            // The first frame is the time origin for every row's dt, so row 0 always has a dt of
            // 0.
            var lastCalFrame = calFrames[0];
            yield return "##Sensor calibration";
            yield return writer.Combine(
                "Name", set.Name
            );
            yield return writer.Combine(
                "Start time", lastCalFrame.TimeStamp
            );
            yield return writer.Combine(
                "Index", "dt(s)",
                serializer.GetHeader(lastCalFrame, null)
            );
            // An empty line separates the header block from the data rows.
            yield return string.Empty;
            for (int i = 0; i < calFrames.Length; i++)
            {
                // A TimeSpan tick is 100 ns, so dividing by 1e7 gives seconds; a frame 1.5 s after
                // the first has 15,000,000 ticks, which gives 1.5.
                double dt = (calFrames[i].TimeStamp - lastCalFrame.TimeStamp).Ticks / 1e7;
                yield return writer.Combine(
                    i, dt,
                    serializer.Serialize(calFrames[i], null, false)
                );
            }
        }
    }
}
