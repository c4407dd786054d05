/*
 * Keeps one value per added frame, in order, and yields the values that fall within an inclusive
 * frame range.
 */
using System.Collections;
using System.Collections.Generic;

namespace BrisaVo.Core.Formula.Cache
{
    internal partial class FormulaSingleMaskCache<TValue>
    {
        private readonly List<TValue> _cache = new List<TValue>();

        public int Count => _cache.Count;

        public void Add(TValue value)
        {
            _cache.Add(value);
        }

        public IEnumerable<TValue> GetValues(FormulaMaskRange range)
        {
            var firstIndex = System.Math.Max(0, range.From);
            // Ends outside the stored values are clipped to them, and a To below From yields
            // nothing.
            var lastIndex = System.Math.Min(range.To, _cache.Count - 1);

            for (int i = firstIndex; i <= lastIndex; i++)
            {
                yield return _cache[i];
            }
        }
    }
}
