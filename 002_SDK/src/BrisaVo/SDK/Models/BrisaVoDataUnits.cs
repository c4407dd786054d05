namespace BrisaVo.SDK.Models
{
    /// <summary>
    /// The units of a frame's values. Stored as a number; the numbers are assumed.
    /// </summary>
    public enum BrisaVoDataUnits
    {
        Unknown,
        RAW,
        uS,
        PSI,
        LbF,
        atm,
        kPa,
        mmH2O,
        mmHg
    }
}
