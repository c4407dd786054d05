using System.Collections.Generic;
using BrisaVo.SDK.Calibration;

namespace BrisaVo.Core.Calibration.WeightCorrection
{
    /// <summary>
    /// Uplifts light-weight signal to amplitudes 
    /// </summary>
    public interface ICalibrationSignalLifter
    {
        /// <summary>
        /// Returns lifted copies of the frames; GetStep gives the amount used for lifting.
        /// </summary>
        IList<ICalibrationFrame> LiftSignal(IList<ICalibrationFrame> frames);

        double GetStep();
    }
}
