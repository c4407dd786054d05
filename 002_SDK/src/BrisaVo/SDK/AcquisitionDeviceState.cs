namespace BrisaVo.SDK
{
    /// <summary>
    /// The state of an acquisition device.
    /// </summary>
    public enum AcquisitionDeviceState
    {
        Uninitialized,
        Initialized,
        Started,
        Stopping,
        Error
    }
}
