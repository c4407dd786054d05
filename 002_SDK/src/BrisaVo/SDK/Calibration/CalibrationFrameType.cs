namespace BrisaVo.SDK.Calibration
{
    /// <summary>
    /// The role of a calibration frame. Stored as a number (the numbers are assumed) and parsed
    /// by name from CSV.
    /// </summary>
    public enum CalibrationFrameType
    {
        None,
        Zero,
        Up,
        Down,
        Area,
        Mask,
        Heal,
        CreepV2,
        ANY,
        ActualCalibration,
        ActualCalibrationFinal,
        CREEP,
        Common,
        Empty,
        Negative,
        OutFilter,
        PORT,
        Perimeter,
        Positive,
        SESSION_NOISE_MARK,
        Signal,
        TOUCH
    }
}
