/*
 * Locates a footprint in a data frame, given a formula frame.
 */
using BrisaVo.Core.Formula.Data;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Tools.FootPrints
{
    public interface IFootPrintFinder
    {
        FootPrintLocation Find(IDataFrame frame, IFormulaFrame formula);
    }
}
