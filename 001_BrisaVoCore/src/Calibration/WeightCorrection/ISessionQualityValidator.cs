using BrisaVo.Core.Sessions;

namespace BrisaVo.Core.Calibration.WeightCorrection
{
    /// <summary>
    /// Validates session and sensor calibrationon quality  
    /// </summary>
    public interface ISessionQualityValidator
    {
        /// <summary>
        /// Validate session with existing calibration
        /// </summary>
        void Validate(ISession session, IStructuredLogger logger);
    }
}
