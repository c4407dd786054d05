/*
 * Declares conversion factors between units, plus a reciprocal helper. One overload starts from
 * data units, and the others start from pressure units.
 */
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK
{
    /// <summary>
    /// Multipliers between data and pressure units.
    /// </summary>
    public interface IUnitsConverter
    {
        double Reciprocal(double value);

        double GetMultiplier(BrisaVoDataUnits from, BrisaVoPressureUnits to);

        double GetMultiplierFrom(BrisaVoPressureUnits from);

        double GetMultiplier(BrisaVoPressureUnits from, BrisaVoPressureUnits to);
    }
}
