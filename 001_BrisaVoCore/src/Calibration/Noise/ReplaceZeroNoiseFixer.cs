/*
 * Noise fixer holding an injected ZeroFrameReplacer and its own CalibrationCurveFixer; its
 * overload that takes a log mask ignores the mask and delegates to the single-argument Fix.
 */
using BrisaVo.Core.Calibration.Zero;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Calibration.Noise
{
    internal partial class ReplaceZeroNoiseFixer : INoiseFixer
    {
        private readonly ZeroFrameReplacer zeroFrameReplacer;

        private readonly CalibrationCurveFixer calibrationCurveFixer;

        public ReplaceZeroNoiseFixer(ZeroFrameReplacer zeroFrameReplacer)
        {
            this.zeroFrameReplacer = zeroFrameReplacer;
            calibrationCurveFixer = new CalibrationCurveFixer();
        }

        public ICalibrationComponent Fix(ICalibrationComponent component, FrameMask logMask)
        {
            ICalibrationComponent calibrationComponent = Fix(component);
            return calibrationComponent;
        }
    }
}
