/*
 * Internal contract that produces LineAdjustmentDebugInfo for a given IDevice.
 */
using BrisaVo.SDK.Devices;

namespace BrisaVo.SDK.Calibration.DebugInfoProviders
{
    internal interface ILineAdjustmentDebugInfoProvider
    {
        LineAdjustmentDebugInfo Get(IDevice device);
    }
}
