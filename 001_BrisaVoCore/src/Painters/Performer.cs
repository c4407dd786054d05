/*
 * Holds read-only painter names as static strings, each fetched once when the class is first used
 * by calling f.fv with a number. StatisticsPlayerPerformer returns STATISTICS as its Name.
 */
namespace BrisaVo.Core.Painters
{
    public class Performer
    {
        public static readonly string STATUS_BAR = global::f.fv(1192172600);

        public static readonly string TRACK_BAR = global::f.fv(1192172747);

        public static readonly string COMMENTS = global::f.fv(1192172763);

        public static readonly string VIDEO = global::f.fv(1192172776);

        public static readonly string CHARTS = global::f.fv(1192172788);

        public static readonly string HISTOGRAM = global::f.fv(1192172675);

        public static readonly string P2_D = global::f.fv(1192172691);

        public static readonly string P3_D = global::f.fv(1192172698);

        public static readonly string STATISTICS = global::f.fv(1192172709);
    }
}
