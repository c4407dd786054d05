namespace BrisaVo.Core
{
    /// <summary>
    /// Values for firmware facts a data source cannot tell.
    /// </summary>
    internal static class FirmwareConfig
    {
        /// <summary>
        /// Serial number and firmware version of data that comes from no device.
        /// </summary>
        public const string UNKNOWN_SN = "Unknown";
    }
}
