namespace BrisaVo.Core.Localization
{
    /// <summary>
    /// Texts of the calibration adjustment: the result summary and the dialog that offers to save
    /// the defective points.
    /// </summary>
    public class LangForm
    {
        /// <summary>
        /// Format of the result; {0} is the defective count, {1} the fixed count.
        /// </summary>
        public string ZeroAdjuster_SavePairss1 => "Defective points: {0}. Fixed points: {1}, ";

        /// <summary>
        /// Number format of the fixed percentage.
        /// </summary>
        public string ZeroAdjuster_SavePairss2 => "0.##' %'";

        public string Calibration_SavePairs => "Save defective points";

        public string Calibration_SavePairss_1 => "Sessions (*.mxs)|*.mxs";

        /// <summary>
        /// {0} is the number of active sensels.
        /// </summary>
        public string Calibration_SavePairss_2 => "Active sensels: {0}. ";

        public string Calibration_SavePairss_3 => ".mxs";

        public string Calibration_SavePairss_4 => "Save the defective points as a session?";

        public string Calibration_SavePairss_5 => "Defective points";
    }
}
