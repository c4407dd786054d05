namespace BrisaVo.SDK.Devices.DataPcb
{
    /// <summary>
    /// Gives the serial number and firmware version of a device.
    /// </summary>
    internal interface IDeviceInfo
    {
        string SerialNumber { get; }
        string FirmwareVersion { get; }
    }
}
