/*
 * String keys that the painters return as their Name, one key for each kind of view.
 */
namespace BrisaVo.Core.Painters
{
    internal class Painter
    {
        public static readonly string STATUS_BAR = "STATUS_BAR";
        public static readonly string TRACK_BAR = "TRACK_BAR";
        public static readonly string COMMENTS = "COMMENTS";
        public static readonly string VIDEO = "VIDEO";
        public static readonly string CHARTS = "CHARTS";
        public static readonly string HISTOGRAM = "HISTOGRAM";
        public static readonly string P2_D = "2D_PLOTTER";
        public static readonly string P3_D = "3D_PLOTTER";
        public static readonly string STATISTICS = "STATISTICS";
    }
}
