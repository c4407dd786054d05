namespace BrisaVo.SDK.Models
{
    /// <summary>
    /// The units of a frame's values. Stored as a number. RAW is 0: a new frame is raw, and the
    /// frame accumulator only takes raw frames; the other numbers are assumed.
    /// </summary>
    public enum BrisaVoDataUnits
    {
        RAW,
        uS,
        PSI,
        LbF,
        atm,
        kPa,
        mmH2O,
        mmHg,
        Unknown
    }
}
