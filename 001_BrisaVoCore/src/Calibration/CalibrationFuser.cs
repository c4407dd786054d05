/*
 * Builds one calibration for the whole sensor area by averaging sub-calibrations, each of which
 * covers a region at its own Location. Fuse first collects one empty frame for each distinct Psi,
 * keeping actual and virtual frames apart. It then fills each frame sensel by sensel with the
 * running mean of every sub-calibration's PsiToUs value at that sensel. The fused frames go to the
 * SDK factory with actual frames in ascending Psi and virtual frames in descending Psi.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Calibration.Sensor;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Calibration
{
    public class CalibrationFuser
    {
        /// <summary>
        /// Resolved once from the SDK service locator when the fuser is constructed, and used only
        /// to wrap the fused frame array.
        /// </summary>
        private readonly ISensorCalibrationFactory sensorCalibrationFactory;

        public CalibrationFuser()
        {
            sensorCalibrationFactory = SdkServiceLocator.SensorCalibrationFactory();
        }

        public ISensorCalibration Fuse(ISensorCalibrationSet set)
        {
            var size = set.Size;
            var actualFrames = new SortedList<double, CalibrationFrame>();
            var virtualFrames = new SortedList<double, CalibrationFrame>();
            foreach (ISensorCalibration calibration in set.Calibrations)
            {
                // Each calibration is initialized before its frames are listed here and before the
                // passes below read its PsiToUs values.
                calibration.Initialize();
                foreach (ICalibrationFrame calFrame in calibration.GetCalFrames().Where(f => f.Type != CalibrationFrameType.ActualCalibrationFinal))
                {
                    SortedList<double, CalibrationFrame> sortedList = (calFrame.Type == CalibrationFrameType.ActualCalibration) ? actualFrames : virtualFrames;
                    // Frames are keyed by Psi alone, so when several sub-calibrations share a Psi,
                    // the first one seen supplies the Scale, Type and GainDelay of the fused
                    // frame.
                    if (!sortedList.ContainsKey(calFrame.Psi))
                    {
                        // The fused frame spans the set's full Size and is given a new zero-filled
                        // ushort array, which the averaging passes below overwrite.
                        var newFrame = new CalibrationFrame(size, new ushort[size.Width * size.Height], calFrame.Scale, calFrame.Type, calFrame.Psi, calFrame.GainDelay);
                        sortedList.Add(calFrame.Psi, newFrame);
                    }
                }
            }
            foreach (KeyValuePair<double, CalibrationFrame> item in actualFrames)
            {
                // Per-sensel count of the values already averaged into this frame; it restarts for
                // every Psi, so overlapping sub-calibrations carry equal weight.
                int[] numArray = new int[size.Width * size.Height];
                CalibrationFrame calibrationFrame = item.Value;
                foreach (ISensorCalibration subCalibration in set.Calibrations)
                {
                    Point location = subCalibration.Location;
                    for (int x = 0; x < subCalibration.Size.Width; x++)
                    {
                        for (int y = 0; y < subCalibration.Size.Height; y++)
                        {
                            var pOffset = new Point(x + location.X, y + location.Y);
                            // Sub-calibration coordinates are shifted by its Location and indexed
                            // row-major in the fused frame, so index = y * fullWidth + x.
                            var i = numArray[pOffset.Y * size.Width + pOffset.X];
                            // Running mean: with a stored mean of 100 from one earlier
                            // sub-calibration (i = 1) and a new value of 200, the sensel becomes
                            // (100 * 1 + 200) / 2 = 150.
                            try
                            {
                                // The count is only bumped after a successful Set, so a sensel
                                // whose conversion throws EldedexSerializationException leaves the
                                // mean and count unchanged.
                                calibrationFrame.Set(pOffset.X, pOffset.Y, (ushort)((calibrationFrame.Get(pOffset.X, pOffset.Y) * i + subCalibration.PsiToUs(x, y, calibrationFrame.Psi, true)) / (i + 1)));
                                numArray[pOffset.Y * size.Width + pOffset.X]++;
                            }
                            catch (EldedexSerializationException)
                            {
                            }
                        }
                    }
                }
            }
            foreach (KeyValuePair<double, CalibrationFrame> item in virtualFrames)
            {
                int[] numArray = new int[size.Width * size.Height];
                CalibrationFrame calibrationFrame = item.Value;
                foreach (ISensorCalibration subCalibration in set.Calibrations)
                {
                    Point location = subCalibration.Location;
                    for (int x = 0; x < subCalibration.Size.Width; x++)
                    {
                        for (int y = 0; y < subCalibration.Size.Height; y++)
                        {
                            var pOffset = new Point(x + location.X, y + location.Y);
                            var i = numArray[pOffset.Y * size.Width + pOffset.X];
                            try
                            {
                                // This is the same running mean as the actual-frame pass, except
                                // that PsiToUs gets false as its last argument for virtual frames.
                                calibrationFrame.Set(pOffset.X, pOffset.Y, (ushort)((calibrationFrame.Get(pOffset.X, pOffset.Y) * i + subCalibration.PsiToUs(x, y, calibrationFrame.Psi, false)) / (i + 1)));
                                numArray[pOffset.Y * size.Width + pOffset.X]++;
                            }
                            catch (EldedexSerializationException)
                            {
                            }
                        }
                    }
                }
            }
            // The factory receives actual frames in ascending Psi from the SortedList, then
            // virtual frames read backwards from highest to lowest Psi; e.g. actual 0.5, 1, 2 and
            // virtual 3, 4 give 0.5, 1, 2, 4, 3.
            var list = new List<CalibrationFrame>(actualFrames.Values);
            for (int i = virtualFrames.Count - 1; i >= 0; i--)
            {
                list.Add(virtualFrames.Values[i]);
            }
            ISensorCalibration result = sensorCalibrationFactory.Create(list.ToArray());
            return result;
        }
    }
}
