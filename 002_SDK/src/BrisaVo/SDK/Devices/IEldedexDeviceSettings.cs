/*
 * Extends IDeviceSettings with an Mmode value for these device settings.
 */
namespace BrisaVo.SDK.Devices
{
    internal interface IEldedexDeviceSettings : IDeviceSettings
    {
        Mmode Mmode { get; }
    }
}
