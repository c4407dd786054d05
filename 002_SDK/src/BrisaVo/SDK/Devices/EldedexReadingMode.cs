namespace BrisaVo.SDK.Devices
{
    /// <summary>
    /// How frames are read: averaged batches from a reading thread, or one frame on request.
    /// Stored as a number (ReadingMode, default 0); the numbers are assumed.
    /// </summary>
    public enum EldedexReadingMode
    {
        Batch,
        SingleFrame,
        Single = SingleFrame
    }
}
