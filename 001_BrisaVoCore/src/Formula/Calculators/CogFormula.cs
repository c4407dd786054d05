using BrisaVo.Core.Formula.Cache;
using BrisaVo.Core.Formula.Cog;
using BrisaVo.Core.Formula.Data;

namespace BrisaVo.Core.Formula.Calculators
{
    /// <summary>
    /// Centre of gravity inside the full-frame mask.
    /// </summary>
    public class CogFormula : IFormula
    {
        private readonly FormulaFrameCache _cache;
        private readonly CogCalculator _calculator = new CogCalculator();

        public CogFormula(FormulaFrameCache cache)
        {
            _cache = cache;
        }

        /// <summary>
        /// A frame without pressure has no centre of its own and keeps the previous frame's one;
        /// before any pressed frame it stays NaN.
        /// </summary>
        public void Calc(FormulaCalcTarget target)
        {
            var cog = _calculator.Calc(target.Frame, target.Masks[0]);
            if (double.IsNaN(cog.X) && target.FrameNo > 0 && target.FrameNo <= _cache.Count)
            {
                cog = _cache.Get(target.FrameNo - 1).Cog;
            }
            target.Result.Cog = cog;
        }
    }
}
