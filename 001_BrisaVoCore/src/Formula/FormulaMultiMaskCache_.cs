/*
 * Lazily yields entries of the mask list at one index whose positions fall in an inclusive range.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace BrisaVo.Core.Formula
{
    internal partial class FormulaMultiMaskCache<TValue>
    {
        public IEnumerable<TValue> GetWhenExists(FormulaMaskRange range, int index)
        {
            var masks = _cache[index];
            var from = Math.Max(0, range.From);
            // For example, From -2 and To 10 over 4 masks yields positions 0 to 3.
            var to = Math.Min(range.To, masks.Count - 1);

            for (int i = from; i <= to; i++)
            {
                var mask = masks[i];
                yield return mask;
            }
        }
    }
}
