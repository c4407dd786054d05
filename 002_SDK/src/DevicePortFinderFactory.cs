/*
 * Returns PortFinder in device upgrade mode and DevicePortFinder otherwise.
 */
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Api;

internal class DevicePortFinderFactory : IDevicePortFinderFactory
{
    public IDevicePortFinder Create(bool isDeviceUpgradeMode)
    {
        return isDeviceUpgradeMode
            ? (IDevicePortFinder) new PortFinder()
            : new DevicePortFinder();
    }
}
