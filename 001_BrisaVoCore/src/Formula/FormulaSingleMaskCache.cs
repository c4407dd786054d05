using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace BrisaVo.Core.Formula
{
    internal partial class FormulaSingleMaskCache<TValue>
    {
        public IEnumerable<TValue> GetWhenExists(RangesData range)
        {
            // A negative From starts at the first item, so range -2..1 yields items 0 and 1.
            var fromClamped = Math.Max(0, range.From);
            var toClamped = Math.Min(range.To, this.cached.Count - 1);

            // Lazy iterator: values are read when enumerated, so the count is taken then, not at
            // the call.
            for (int i = fromClamped; i <= toClamped; i++)
            {
                var value = this.cached[i];
                yield return value;
            }
        }
    }
}
