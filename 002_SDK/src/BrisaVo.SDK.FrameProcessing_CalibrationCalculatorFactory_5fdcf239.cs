using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices;

internal sealed class FrameProcessorFactory : IFrameProcessorFactory
{
  public IFrameProcessor Create(DeviceSettings settings, double blankTime, double updateInterval) => (IFrameProcessor) new FrameProcessor(settings, blankTime, updateInterval);

  /// <summary>
  /// Blank time 0 and an update interval of double.MaxValue.
  /// </summary>
  public IFrameProcessor Create(DeviceSettings settings) => (IFrameProcessor) new FrameProcessor(settings, 0.0, double.MaxValue);
}
