/*
 * Combines calibration frames by a per-point maximum. The Fix overload that takes a mask ORs that
 * mask with the component's active mask, so a point is processed if either mask sets it. Both
 * overloads pass on to SetMaxFromFirstIfNoise. The three-argument SetMaxFromFirstIfNoise starts
 * from a copy of the list's first frame and raises each masked point to the given frame's value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BrisaVo.Core.Calibration.Zero;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Calibration.Noise
{

    /// <summary>
    /// Устраняет шум путем построения максимума фоновых кадров
    /// </summary>
    partial class TakeMaxNoiseFixer : INoiseFixer
    {

        private readonly CalibrationCurveFixer _calibrationCurveFixer;
        private readonly ZeroFrameReplacer _zeroFrameReplacer;

        public TakeMaxNoiseFixer()
        {
            _calibrationCurveFixer = new CalibrationCurveFixer();
            _zeroFrameReplacer = new ZeroFrameReplacer();
        }

        public ICalibrationComponent Fix(ICalibrationComponent frames)
        {
            var mask = frames.GetActiveMask();
            var result = SetMaxFromFirstIfNoise(frames, mask);
            return result;
        }

        public ICalibrationComponent Fix(ICalibrationComponent component, FrameMask mask)
        {
            // Example: the active mask sets (1,1) and the drawn mask sets (2,2); the combined mask
            // sets both, and both points are processed.
            var newMask = FrameMask.Or(component.GetActiveMask(), mask);
            var result = SetMaxFromFirstIfNoise(component, newMask);
            return result;
        }

        private ICalibrationFrame SetMaxFromFirstIfNoise(
            IList<ICalibrationFrame> calibrationComponent,
            ICalibrationFrame firstFrame,
            FrameMask mask
        )
        {
            // The result is a copy of the list's first frame, with its Psi reset to 0.
            var result = (ICalibrationFrame) calibrationComponent[0].Clone();
            result.Psi = 0;
            var size = calibrationComponent.First().Size;
            var point = new Point();

            for (point.Y = 0; point.Y < size.Height; point.Y++)
                for (point.X = 0; point.X < size.Width; point.X++)
                {
                    // A null mask lets every point through.
                    if (mask != null && !mask.Get(point))
                        continue;

                    // Example: if the result holds 3 and the given frame holds 5, the point
                    // becomes 5; if the result holds 7, it stays 7.
                    var newValue = Math.Max(result.Get(point), firstFrame.Get(point));
                    result.Set(point, newValue);
                }

            return result;
        }
    }

}
