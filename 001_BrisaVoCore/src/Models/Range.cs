using System.Collections.Generic;
using System.Linq;

namespace BrisaVo.Core.Models
{
    /// <summary>
    /// Frame numbers From to To, both included; To below From is an empty range.
    /// </summary>
    public struct Range
    {
        public static readonly Range Empty = new Range(0, -1);

        public Range(int from, int to)
        {
            From = from;
            To = to;
        }

        public int From { get; }

        public int To { get; }

        public int Count => To - From + 1;

        public bool IsEmpty => Count <= 0;

        public bool HasInclude(int value)
        {
            return value >= From && value <= To;
        }

        /// <summary>
        /// One range from the lowest From to the highest To of the ranges.
        /// </summary>
        public static Range Join(IEnumerable<Range> ranges)
        {
            var list = ranges.ToList();
            return new Range(list.Min(r => r.From), list.Max(r => r.To));
        }

        public override string ToString()
        {
            return $"[{From}; {To}]";
        }
    }
}
