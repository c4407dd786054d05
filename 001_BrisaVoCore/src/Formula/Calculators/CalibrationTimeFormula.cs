using BrisaVo.Core.Formula.Data;
using BrisaVo.SDK.Calibration;

namespace BrisaVo.Core.Formula.Calculators
{
    /// <summary>
    /// Calibration frames are ordered by the pressure they were taken at, so their psi stands in
    /// for the session time.
    /// </summary>
    public class CalibrationTimeFormula : IFormula
    {
        public void Calc(FormulaCalcTarget target)
        {
            target.Result.SessionTime = ((ICalibrationFrame)target.Frame).Psi;
        }
    }
}
