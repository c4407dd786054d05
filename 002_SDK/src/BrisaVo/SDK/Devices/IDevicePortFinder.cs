/*
 * Public contract that enumerates DeviceLocation entries through Find.
 */
using System.Collections.Generic;

namespace BrisaVo.SDK.Devices
{
    public interface IDevicePortFinder
    {
        IEnumerable<DeviceLocation> Find();
    }
}
