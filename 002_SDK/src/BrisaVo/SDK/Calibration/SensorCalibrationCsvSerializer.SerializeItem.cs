/*
 * Turns sensor calibrations into CSV rows, one string per row. A SensorCalibrationSet writes
 * sensor_info and its resolution. It then writes, for each calibration, a location row, that
 * calibration's rows and an END CAL marker. A single SensorCalibration writes a CAL block with one
 * row per frame. Anything else yields no rows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using BrisaVo.SDK.Calibration.Sensor;
using BrisaVo.SDK.Tools;

namespace BrisaVo.SDK.Calibration
{
    internal partial class SensorCalibrationCsvSerializer
    {
        public IEnumerable<string> Serialize(object calibration)
        {
            // A mismatched as cast gives null, and each overload yields nothing on null, so only
            // the loop matching the runtime type produces rows.
            foreach (var value in SerializeItem(calibration as SensorCalibrationSet))
            {
                yield return value;
            }

            foreach (var value in SerializeItem(calibration as SensorCalibration))
            {
                yield return value;
            }
        }

        private IEnumerable<string> SerializeItem(SensorCalibration calset)
        {
            if (calset == null)
            {
                yield break;
            }

            var calframes = calset.GetCalFrames();

            // With no frames, not even CAL is written, though inside a set the location and END
            // CAL rows still surround the empty block.
            if (calframes.Length == 0)
            {
                yield break;
            }

            var firstFrame = calframes[0];

            yield return "CAL";

            yield return _csvWriter.Combine("set_PN", calset.Name);
            yield return _csvWriter.Combine("frame0_timestamp", firstFrame.TimeStamp);

            yield return
                _csvWriter.Combine("t_us", "frameN_timestamp", _valueSerializer.GetHeader(firstFrame, null));

            yield return String.Empty;

            for (int index = 0; index < calframes.Length; index++)
            {
                var frame = calframes[index];
                // There are 10 ticks per microsecond, so a frame 2.5 s after the first gives
                // 2500000.
                var tt = (frame.TimeStamp - firstFrame.TimeStamp).Ticks/10.0;

                yield return _csvWriter.Combine(tt, frame.TimeStamp, _valueSerializer.Serialize(frame, null, false));
            }
        }

        private IEnumerable<string> SerializeItem(SensorCalibrationSet set)
        {
            if (set == null)
            {
                yield break;
            }

            yield return "sensor_info";

            yield return _csvWriter.Combine("sensor_res", set.Size.Width, set.Size.Height);

            // Locations is read at each Calibrations index, so it needs at least as many entries.
            for (int index = 0; index < set.Calibrations.Count; index++)
            {
                yield return _csvWriter.Combine("location", set.Locations[index].X, set.Locations[index].Y);

                // Going through Serialize again dispatches each entry by its runtime type.
                foreach (var value in Serialize(set.Calibrations[index]))
                {
                    yield return value;
                }

                yield return "  END CAL";
            }
        }
    }
}
