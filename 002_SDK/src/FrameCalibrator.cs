using BrisaVo.SDK.Calibration.RawToUsConverters;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;

internal sealed class FrameCalibrator
{
  /// <summary>
  /// Units are set to uS even when box calibration is off and no conversion happens.
  /// </summary>
  public void ApplyCalibration(IDataFrame frame, DeviceSettings settings)
  {
    frame.Units = BrisaVoDataUnits.uS;
    if (settings.BoxCal == null || !settings.UseBoxCalibration)
      return;
    ((IRawToUsConverter) settings.BoxCal).ConvertRawToUs(frame);
    IEldedexSettings eldedexSettings = (object) settings as IEldedexSettings;
    // Line adjustment needs the settings to implement IEldedexSettings as well as the flag to be set.
    if (!settings.UseLineAdjustment || eldedexSettings == null)
      return;
    settings.BoxCal.AdjustLine(frame, eldedexSettings.TransformMask, eldedexSettings.Mmode);
  }
}
