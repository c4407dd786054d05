using BrisaVo.Core.Formula.Data;

namespace BrisaVo.Core.Formula.Calculators
{
    /// <summary>
    /// Session time: seconds from the first frame's time stamp.
    /// </summary>
    public class SessionTimeFormula : IFormula
    {
        public void Calc(FormulaCalcTarget target)
        {
            target.Result.SessionTime = (target.Frame.TimeStamp - target.FirstFrame.TimeStamp).TotalSeconds;
        }
    }
}
