using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Calibration.Noise
{
    partial class TakeMaxNoiseFixer
    {
        /// <summary>
        /// Raises the curve's zero frame to the added noise frame wherever the noise is higher,
        /// puts it in place of the old zero and straightens the curve under it. Without an added
        /// noise frame the zero stays as it is.
        /// </summary>
        private ICalibrationComponent SetMaxFromFirstIfNoise(ICalibrationComponent component, FrameMask mask)
        {
            var curve = CalibrationComponentFrames.GetCurve(component);
            ICalibrationFrame noiseFrame = CalibrationComponentFrames.GetNoise(component) ?? curve[0];

            ICalibrationFrame newZeroFrame = SetMaxFromFirstIfNoise(curve, noiseFrame, mask);

            var fixedCurve = _zeroFrameReplacer.Replace(curve, newZeroFrame);
            _calibrationCurveFixer.FixCurve(fixedCurve);
            return CalibrationComponentFrames.Create(component, fixedCurve);
        }
    }
}
