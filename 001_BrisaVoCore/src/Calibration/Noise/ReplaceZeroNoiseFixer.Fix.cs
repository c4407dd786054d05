using BrisaVo.SDK.Calibration;

namespace BrisaVo.Core.Calibration.Noise
{
    internal partial class ReplaceZeroNoiseFixer
    {
        /// <summary>
        /// Puts the added noise frame in place of the curve's zero frame and straightens the curve
        /// under it. Without an added noise frame the zero stays as it is.
        /// </summary>
        public ICalibrationComponent Fix(ICalibrationComponent component)
        {
            var curve = CalibrationComponentFrames.GetCurve(component);
            ICalibrationFrame newZeroFrame = CalibrationComponentFrames.GetNoise(component) ?? curve[0];

            var fixedCurve = zeroFrameReplacer.Replace(curve, newZeroFrame);
            calibrationCurveFixer.FixCurve(fixedCurve);
            return CalibrationComponentFrames.Create(component, fixedCurve);
        }
    }
}
