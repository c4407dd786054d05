using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace BrisaVo.Core.Formula
{
    internal partial class FormulaMultiMaskCache<TValue>
    {
        /// <summary>
        /// One value list per mask index, each holding one value per frame.
        /// </summary>
        private readonly List<List<TValue>> _cache = new List<List<TValue>>();

        /// <summary>
        /// Frames stored, counted on the first mask.
        /// </summary>
        public int Count => _cache.Count == 0 ? 0 : _cache[0].Count;

        /// <summary>
        /// Appends one frame: value i goes to mask i. A mask first seen in a later frame starts
        /// its list there.
        /// </summary>
        public void Add(IList<TValue> maskValues)
        {
            for (int i = 0; i < maskValues.Count; i++)
            {
                if (i == _cache.Count)
                {
                    _cache.Add(new List<TValue>());
                }
                _cache[i].Add(maskValues[i]);
            }
        }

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
