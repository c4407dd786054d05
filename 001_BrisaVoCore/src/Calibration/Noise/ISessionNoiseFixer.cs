using BrisaVo.Core.Sessions;

namespace BrisaVo.Core.Calibration.Noise
{
    /// <summary>
    /// Calibration noise Correction @since v3.52.4.x
    /// </summary>
    public interface ISessionNoiseFixer
    {
        /// <summary>
        /// Builds a corrected calibration from the session; logFolder is where diagnostic output
        /// goes.
        /// </summary>
        ICalibrationComponent Fix(ISession session, string logFolder, IStructuredLogger logger);
    }
}
