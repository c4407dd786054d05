using System.Collections.Generic;
using BrisaVo.Core.Localization;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Calibration
{
    /// <summary>
    /// Contains a modified set of <see cref="Frame"/> and related data.
    /// </summary>
    public class SlopeAnalyzerResult
    {
        #region Properties

        /// <summary>
        /// The number of deviations recognized.
        /// </summary>
        public int FixedCount { get; set; }

        /// <summary>
        /// The percentage of deviations resolved.
        /// </summary>
        public double FixedPercentage { get; set; }

        /// <summary>
        /// The number of deviations still remaining.
        /// </summary>
        public int DefectiveCount { get; set; }

        /// <summary>
        /// The number of non-empty sensels in the active sensor area.
        /// </summary>
        public int ActiveSenselCount { get; set; }

        /// <summary>
        /// A collection of the calibration frames after adjustment.
        /// </summary>
        public List<CalibrationPair> AdjustedFrames { get; set; }
        
        /// <summary>
        /// Zero frame produced by the adjustment, used as the template when saving the defect map.
        /// </summary>
        public CalibrationFrame NewFirstFrame { get; set; }

        #endregion

        #region Methods

        public override string ToString()
        {
            // Yields the defect and fix counts followed by the percentage in the localized format.
            string r = string.Format(Lang.zh_Hans_CN.LangForm.ZeroAdjuster_SavePairss1, DefectiveCount, FixedCount);

            r += FixedPercentage.ToString(Lang.zh_Hans_CN.LangForm.ZeroAdjuster_SavePairss2);

            return r;
        }

        #endregion
    }
}
