namespace BrisaVo.SDK.Models
{
    /// <summary>
    /// The pressure units a frame can be shown in. The numbers are assumed.
    /// </summary>
    public enum BrisaVoPressureUnits
    {
        PSI,
        Raw,
        uS,
        atm,
        kPa,
        mmH2O,
        mmHg
    }
}
