/*
 * Stores computed formula frames in the order they are added and returns one frame by index or all
 * frames in an inclusive range. It does no locking of its own; FormulaPack locks on the instance
 * around its calls.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrisaVo.Core.Formula.Data;

namespace BrisaVo.Core.Formula.Cache
{
    public partial class FormulaFrameCache
    {
        private readonly List<IFormulaFrame> _cache = new List<IFormulaFrame>();

        public int Count => _cache.Count;

        public IFormulaFrame Get(int frameNo)
        {
            return _cache[frameNo];
        }

        public void Add(IFormulaFrame frame)
        {
            _cache.Add(frame);
        }

        public void Clear()
        {
            _cache.Clear();
        }

        public IEnumerable<IFormulaFrame> GetMaskFrames(FormulaMaskRange range)
        {
            var firstIndex = System.Math.Max(0, range.From);
            // The range is clamped to the stored frames. With 10 frames, From -3 and To 20 yield
            // indexes 0 to 9, and a From past the end yields nothing.
            var lastIndex = System.Math.Min(range.To, _cache.Count - 1);

            for (int i = firstIndex; i <= lastIndex; i++)
            {
                var formula = _cache[i];
                yield return formula;
            }
        }
    }
}
