using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Calibration.Noise
{
    /// <summary>
    /// Calibration noise Correction @since v3.0.56.x
    /// </summary>
    public interface INoiseFixer
    {
        /// <summary>
        /// Gets new corrected calibration discarding mask update
        /// </summary>
        /// <param name="allFrames">Not corrected!!!</param>
        /// <returns>Returns new instance</returns>
        ICalibrationComponent Fix(ICalibrationComponent allFrames);

        /// <summary>
        /// Gets new corrected calibration and update DEFECTIVE_SENSORS
        /// </summary>
        /// <param name="allFrames">Not corrected!!!</param>
        /// <param name="updateMask">Mask of invalid sensors</param>
        /// <returns>Returns new instance</returns>
        ICalibrationComponent Fix(ICalibrationComponent allFrames,FrameMask updateMask);
    }
}
