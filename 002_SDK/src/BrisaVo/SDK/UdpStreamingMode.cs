namespace BrisaVo.SDK
{
    /// <summary>
    /// What a network plate streams: every raw frame, or processed (possibly compressed) frames.
    /// Stored as a number (UdpMode); the numbers are assumed.
    /// </summary>
    public enum UdpStreamingMode
    {
        Unprocessed,
        Processed,
        Realtime = Unprocessed
    }
}
