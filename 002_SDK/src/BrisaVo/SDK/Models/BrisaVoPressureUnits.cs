namespace BrisaVo.SDK.Models
{
    /// <summary>
    /// The pressure units a frame can be shown in. The numbers are assumed; MilimetersOfMercury
    /// and pusPSI are the Core's names of mmHg and PSI.
    /// </summary>
    public enum BrisaVoPressureUnits
    {
        PSI,
        Raw,
        uS,
        atm,
        kPa,
        mmH2O,
        mmHg,
        bar,
        MilimetersOfMercury = mmHg,
        pusPSI = PSI
    }
}
