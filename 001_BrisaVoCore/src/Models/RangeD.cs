namespace BrisaVo.Core.Models
{
    /// <summary>
    /// Values From to To, such as a span of session time in seconds.
    /// </summary>
    public struct RangeD
    {
        public static readonly RangeD Empty = new RangeD(0, 0);

        public RangeD(double from, double to)
        {
            From = from;
            To = to;
        }

        public double From { get; }

        public double To { get; }

        public double GetDifference()
        {
            return To - From;
        }

        public override string ToString()
        {
            return $"[{From}; {To}]";
        }
    }
}
