using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace BrisaVo.Core.Formula
{
    internal partial class FormulaMultiMaskCache<TValue>
    {
        /// <summary>
        /// The range is clamped per mask, since each mask keeps its own value list.
        /// </summary>
        public IEnumerable<TValue> GetValues(FormulaMaskRange range, int maskIndex)
        {
            // The mask index is not clamped and must be a valid mask.
            var frameValues = _cache[maskIndex];
            var firstIndex = System.Math.Max(0, range.From);
            var lastIndex = System.Math.Min(range.To, frameValues.Count - 1);

            for (int i = firstIndex; i <= lastIndex; i++)
            {
                yield return frameValues[i];
            }
        }
    }
}
