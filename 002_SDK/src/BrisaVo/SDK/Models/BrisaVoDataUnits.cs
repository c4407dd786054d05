namespace BrisaVo.SDK.Models
{
    /// <summary>
    /// The units of a frame's values. Stored as a number. RAW is 0: a new frame is raw, and the
    /// frame accumulator only takes raw frames; the other numbers are assumed. Raw, Atm,
    /// POUNDS_PER_SQUARE_INCH and ediuPPSI are the Core's names of RAW, atm and PSI.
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
        Unknown,
        LogUs,
        MeasurementUnit,
        Footpression,
        Raw = RAW,
        Atm = atm,
        POUNDS_PER_SQUARE_INCH = PSI,
        ediuPPSI = PSI
    }
}
