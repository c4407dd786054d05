/*
 * Holds what ZeroAdjuster.Adjust returns: how many points were raised, their share of all points
 * in percent, and the rebuilt first frame.
 */
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Calibration
{
    /// <summary>
    /// The result of an <see cref="ZeroAdjuster.Adjust"/>.
    /// </summary>
    internal class AdjustZeroResult
    {
        #region Properties

        public int FixedCount { get; set; }
    
        public double FixedPercentage { get; set; }
        
        public CalibrationFrame NewFirstFrame { get; set; }

        #endregion
    }
}
