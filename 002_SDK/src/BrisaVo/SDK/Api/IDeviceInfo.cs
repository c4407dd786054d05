/*
 * Device facts: read-only serial and firmware strings, settable ProductId and ParameterB.
 */
namespace BrisaVo.SDK.Api
{
    public interface IDeviceInfo
    {
        string SerialNumber { get; }
        string FirmwareVersion { get; }
        int ProductId { get; set; }
        int ParameterB { get; set; }
    }
}
