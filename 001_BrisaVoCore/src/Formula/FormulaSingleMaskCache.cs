/*
 * Lazily yields cached values whose positions fall in an inclusive range, with both ends clamped
 * to the cache bounds.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace BrisaVo.Core.Formula.Cache
{
    internal partial class FormulaSingleMaskCache<TValue>
    {
        public IEnumerable<TValue> GetWhenExists(FormulaMaskRange range)
        {
            var fromClamped = Math.Max(0, range.From);
            var toClamped = Math.Min(range.To, _cache.Count - 1);

            // An empty cache, or From above To, yields nothing.
            for (int i = fromClamped; i <= toClamped; i++)
            {
                var value = _cache[i];
                yield return value;
            }
        }
    }
}
