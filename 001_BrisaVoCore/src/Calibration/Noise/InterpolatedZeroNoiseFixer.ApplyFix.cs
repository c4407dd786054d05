using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Calibration.Noise
{
    internal partial class InterpolatedZeroNoiseFixer
    {
        /// <summary>
        /// Builds a new zero frame from the curve and the measured zero (the added noise frame, or
        /// the curve's own zero when none was added), puts it in place of the curve's zero and
        /// straightens the curve under it.
        /// </summary>
        private ICalibrationComponent ApplyFix(ICalibrationComponent component, FrameMask mask)
        {
            var curve = CalibrationComponentFrames.GetCurve(component);
            ICalibrationFrame zeroFrame = CalibrationComponentFrames.GetNoise(component) ?? curve[0];

            ICalibrationFrame newZeroFrame = ApplyFix(curve, zeroFrame, mask);
            // With the mutual weight equalizer the zero moves only halfway from the old zero to
            // the new one.
            if (isMweEnabled)
            {
                newZeroFrame = zeroHalfer.HalfZero(curve[0], newZeroFrame, mask);
            }

            var fixedCurve = zeroFrameReplacer.Replace(curve, newZeroFrame);
            calibrationCurveFixer.FixCurve(fixedCurve);
            return CalibrationComponentFrames.Create(component, fixedCurve);
        }
    }
}
