using System.Collections;
using System.Collections.Generic;
using BrisaVo.Core.Formula.Cache;

namespace BrisaVo.Core.Formula
{
    internal partial class FormulaPack : IFormulaPack
    {
        /// <summary>
        /// Formulas are yielded in a fixed order: time, centre of gravity, total pressure, weight,
        /// dispersion.
        /// </summary>
        public IEnumerator<IFormula> GetEnumerator()
        {
            // Calibration sessions use a calibration time formula instead of the session time
            // formula.
            if (_session.Data is CalibrationSessionData)
            {
                yield return new CalibrationTimeFormula();
            }
            else
            {
                yield return new SessionTimeFormula();
            }
            yield return new CogFormula(_cache);
            yield return new TotalPressureFormula(_cache);
            // Weight depends on the session device, not on the cache.
            yield return new WeightFormula(_session.Device);
            yield return new DispersionIndexFormula();
        }
    }
}
