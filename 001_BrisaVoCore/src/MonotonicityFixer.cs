/*
 * Makes calibration values rise steadily with pressure, for every pixel of the active selection in
 * a calibration session. The outer method gathers the sensor calibrations together with their
 * location offsets. For each selected pixel it finds every calibration whose area covers it and
 * calls the per-pixel overload with local coordinates. That overload builds sorted
 * pressure-to-value series for the positive and negative frames and joins them at zero and at the
 * top pressure. It then has the series overload interpolate over a single out-of-order point.
 * Values are written back to the frames only when both series were repaired.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Calibration.Sensor;
using BrisaVo.SDK.Models;
using BrisaVo.Core.Sessions;

namespace BrisaVo.Core
{
    public class MonotonicityFixer
    {
        public void RepairMonotonicity(ISessionData session)
        {
            // The cast throws unless the session is a CalibrationSessionData.
            var calibrationData = (CalibrationSessionData) session;
            var calibrations = new List<ISensorCalibration>();
            var locationOffsets = new List<Point>();
            // A calibration set gives one entry per sensor, each offset by its own Location. A
            // single calibration gets offset (0,0).
            if (calibrationData.Cal is ISensorCalibrationSet)
            {
                var cals = (ISensorCalibrationSet)calibrationData.Cal;
                foreach (var item in cals.Calibrations)
                {
                    calibrations.Add(item);
                    locationOffsets.Add(item.Location);
                }
            }
            else if (calibrationData.Cal != null)
            {
                calibrations.Add(calibrationData.Cal);
                locationOffsets.Add(new Point(0, 0));
            }
            else
            {
                throw new NotImplementedException("Тип калибровки не поддерживается " + calibrationData.Cal?.GetType());
            }
            var mask = calibrationData.Selections.GetActiveSelection();

            for (int x = 0; x < calibrationData.FrameSize.Width; x++)
            {
                for (int y = 0; y < calibrationData.FrameSize.Height; y++)
                {
                    if (!mask.Get(x, y))
                    {
                        continue;
                    }
                    for (int i = 0; i < calibrations.Count; i++)
                    {
                        // A pixel is in a sensor when its offset is at or below the pixel and its
                        // offset plus its size is above it. Overlapping sensors each get repaired.
                        if (locationOffsets[i].X <= x &&
                            locationOffsets[i].Y <= y &&
                            locationOffsets[i].X + calibrations[i].Size.Width > x &&
                            locationOffsets[i].Y + calibrations[i].Size.Height > y)
                        {
                            RepairMonotonicity(
                                calibrations[i], 
                                x - locationOffsets[i].X,
                                y - locationOffsets[i].Y);
                        }
                    }
                }
            }
        }

        private void RepairMonotonicity(ISensorCalibration calibration, int x, int y)
        {
            // Series are keyed by Psi and sorted in ascending order. Two frames of the same type
            // with the same Psi make Add throw.
            var positive = new SortedList<double, ushort>();
            var negative = new SortedList<double, ushort>();
            foreach (var frame in calibration.GetCalFrames())
            {
                if (frame.Type == CalibrationFrameType.Positive)
                {
                    positive.Add(frame.Psi, frame.Get(x, y));
                }
                else if (frame.Type == CalibrationFrameType.Negative)
                {
                    negative.Add(frame.Psi, frame.Get(x, y));
                }
            }

            // The zero-pressure point is shared, and the positive value wins when both series have
            // one.
            if (positive.ContainsKey(0))
            {
                negative[0] = positive[0];
            }
            else if (negative.ContainsKey(0))
            {
                positive.Add(0, negative[0]);
            }

            // Whichever series stops at a lower pressure borrows the other's top point, so both
            // end at the same Psi. Each series must hold at least one frame, or this indexing
            // throws.
            if (positive.Keys[positive.Count-1] > negative.Keys[negative.Count - 1])
            {
                negative.Add(positive.Keys[positive.Count - 1], positive.Values[positive.Count - 1]);
            }
            else if (positive.Keys[positive.Count - 1] < negative.Keys[negative.Count - 1])
            {
                positive.Add(negative.Keys[negative.Count - 1], negative.Values[negative.Count - 1]);
            }

            // The non-short-circuit & runs both repairs even when the first one fails.
            bool allMonotonic = this.RepairMonotonicity(positive) & this.RepairMonotonicity(negative);
            if (allMonotonic)
            {
                foreach (var frame in calibration.GetCalFrames())
                {
                    if (frame.Type == CalibrationFrameType.Positive)
                    {
                        // Because both series may hold copied points, the other series is the
                        // fallback lookup.
                        frame.Set(x, y, positive.ContainsKey(frame.Psi) ? positive[frame.Psi] : negative[frame.Psi]);
                    }
                    else if (frame.Type == CalibrationFrameType.Negative)
                    {
                        frame.Set(x, y, negative.ContainsKey(frame.Psi) ? negative[frame.Psi] : positive[frame.Psi]);
                    }
                }
            }
        }

        /// <summary>
        /// Checks that values rise strictly with Psi and fills in one out-of-order interior point
        /// by linear interpolation, changing the list in place. The first and last points are
        /// always kept as anchors.
        /// </summary>
        private bool RepairMonotonicity(SortedList<double, ushort> values)
        {
            var result = true;
            var allowedGaps = 0;
            var valueCandidates = new SortedList<double, int>
            {
                {values.Keys[0], (int)values.Values[0]},
                {values.Keys[values.Count-1], (int)values.Values[values.Count-1]}
            };
            for (int p = 1; p < values.Count - 1; p++)
            {
                // An interior point is a gap when it is not above its raw predecessor or not below
                // the last point's value. The last candidate is always the top endpoint, because
                // interior keys are smaller.
                if (values.Values[p] <= values.Values[p - 1] || values.Values[p] >= valueCandidates.Values[valueCandidates.Count - 1])
                {
                    allowedGaps++;
                }
                else
                {
                    valueCandidates.Add(values.Keys[p], (int)values.Values[p]);
                }
            }

            // There can be at most Count-2 gaps, so in effect two or more gaps fail and at most
            // one gets repaired.
            if (allowedGaps >= 3 && values.Count >= 4 || allowedGaps >= 2 && values.Count >= 3)
            {
                result = false;
            }
            else
            {
                for (int p = 1; p < values.Count - 1; p++)
                {
                    if (!valueCandidates.ContainsKey(values.Keys[p]))
                    {
                        var leftX = values.Keys[p - 1];
                        var leftY = values.Values[p - 1];
                        double rightX, rightY;
                        // With one gap at p, the candidates are all keys except p, so index p is
                        // the right neighbour p+1.
                        if (valueCandidates.Count >= p + 1)
                        {
                            rightX = valueCandidates.Keys[p];
                            rightY = valueCandidates.Values[p];
                        }
                        else
                        {
                            rightX = valueCandidates.Keys[p - 2];
                            rightY = valueCandidates.Values[p - 2];
                        }
                        var psi = values.Keys[p];

                        // Matching ends would make the slope undefined or flat, so the repair
                        // gives up.
                        if (leftX == rightX || leftY == rightY)
                        {
                            result = false;
                            break;
                        }
                        // For example, left (0,100), right (10,200) and psi 5 give
                        // 100+0.5*100+0.5=150.5, which becomes 150 once cast.
                        var newValue = (ushort) (leftY + (psi - leftX)/(rightX - leftX)*(rightY - leftY) + 0.5);
                        // If the rounded value equals an end, the run would not rise strictly, so
                        // the repair fails.
                        if (newValue == leftY || newValue == rightY)
                        {
                            result = false;
                            break;
                        }
                        values[psi] = newValue;
                    }
                }
            }
            return result;
        }
    }
}
