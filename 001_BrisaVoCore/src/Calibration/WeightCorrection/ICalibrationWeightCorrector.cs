using BrisaVo.Core.Sessions;

namespace BrisaVo.Core.Calibration.WeightCorrection
{
    /// <summary>
    /// Corrects session calibration values 
    /// </summary>
    public interface ICalibrationWeightCorrector
    {
        /// <summary>
        /// Validate Session and Calbration quality
        /// </summary>
        void Correct(ISession session
                   , double weightLb
                   , IStructuredLogger logger);
    }
}
