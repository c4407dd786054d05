using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;
using System.Collections.Generic;

namespace BrisaVo.Core.Calibration
{
    /// <summary>
    /// The frames of a sensor calibration as the noise fixers and signal lifters work on them:
    /// the calibration curve, its active mask frame and the noise frames added for a fix.
    /// </summary>
    public interface ICalibrationComponent
    {
        IList<ICalibrationFrame> GetFrames();

        /// <summary>
        /// The mask of the active sensels, or null when the component holds no mask frame.
        /// </summary>
        FrameMask GetActiveMask();

        void Add(ICalibrationFrame frame);

        /// <summary>
        /// Adds a measured zero (noise) frame as a SESSION_NOISE_MARK frame.
        /// </summary>
        void AddZero(IDataFrame frame);
    }
}
