using BrisaVo.Core.Sessions;

namespace BrisaVo.Core.Calibration.WeightCorrection
{
    /// <summary>
    /// If signal amplitude and dispersion is good
    /// </summary>
    public interface IDeviceQualityAnalyzer
    {
        /// <summary>
        /// Validates light weight steady area quality
        /// </summary>
        bool Analyze(ISession session
                   , double weightLb
                   , IStructuredLogger logger);
    }
}
