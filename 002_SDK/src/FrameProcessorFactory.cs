/*
 * Builds FrameProcessor instances that report pressure in PSI. The first overload passes blankTime
 * and updateInterval, in that order, as the ThresholdRange arguments.
 */
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;

internal sealed class FrameProcessorFactory : IFrameProcessorFactory
{
  public IFrameProcessor Create(DeviceSettings settings, double blankTime, double updateInterval) => (IFrameProcessor) new BrisaVo.SDK.Calibration.FrameProcessor(settings, new ThresholdRange(blankTime, updateInterval), BrisaVoPressureUnits.PSI);

  /// <summary>
  /// Pressure in PSI, clipped to 0 .. double.MaxValue.
  /// </summary>
  public IFrameProcessor Create(DeviceSettings settings) => (IFrameProcessor) new BrisaVo.SDK.Calibration.FrameProcessor(settings, new ThresholdRange(0.0, double.MaxValue), BrisaVoPressureUnits.PSI);
}
