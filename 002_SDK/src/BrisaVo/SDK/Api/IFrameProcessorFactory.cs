using BrisaVo.SDK.Devices;

namespace BrisaVo.SDK.Api
{
    /// <summary>
    /// Makes the frame processor of a device's settings.
    /// </summary>
    public interface IFrameProcessorFactory
    {
        IFrameProcessor Create(DeviceSettings settings);

        IFrameProcessor Create(DeviceSettings settings, double blankTime, double updateInterval);
    }
}
