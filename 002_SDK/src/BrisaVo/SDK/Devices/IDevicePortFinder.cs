using System.Collections.Generic;

namespace BrisaVo.SDK.Devices
{
    /// <summary>
    /// Lists device locations.
    /// </summary>
    internal interface IDevicePortFinder
    {
        IEnumerable<DeviceLocation> Find();
    }
}
