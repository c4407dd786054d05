using BrisaVo.Core.Formula.Data;

namespace BrisaVo.Core.Formula
{
    /// <summary>
    /// Basic Formula interface
    /// </summary>
    public interface IFormula
    {
        /// <summary>
        /// Writes its results into the target instead of returning them.
        /// </summary>
        void Calc(FormulaCalcTarget target);
    }
}
