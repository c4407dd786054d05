namespace BrisaVo.SDK.Calibration.Creep.SourceCreators
{
    /// <summary>
    /// Which calibration frames a creep curve is built from; the config stores the number as text.
    /// </summary>
    internal enum CreepFrameRange
    {
        Active,
        Full
    }
}
