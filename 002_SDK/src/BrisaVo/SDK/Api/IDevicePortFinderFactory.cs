using BrisaVo.SDK.Devices;

namespace BrisaVo.SDK.Api
{
    /// <summary>
    /// Makes the finder of network plates (true) or of plates on COM ports (false).
    /// </summary>
    public interface IDevicePortFinderFactory
    {
        IDevicePortFinder Create(bool isDeviceUpgradeMode);
    }
}
