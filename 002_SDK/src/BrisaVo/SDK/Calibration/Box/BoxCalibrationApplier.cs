/*
 * Marks a frame as uS and, when box calibration exists and is enabled, converts its raw values to
 * uS, then adjusts lines if line adjustment is on.
 */
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Calibration.Box
{
    internal class BoxCalibrationApplier
    {
        public void Apply(IDataFrame f, DeviceSettings ds)
        {
            // Units are set before the early returns, so the frame is labelled uS even when no
            // conversion runs.
            f.Units = BrisaVoDataUnits.uS;

            if (ds.BoxCal == null || !ds.UseBoxCalibration)
                return;

            ds.BoxCal.ConvertRawToUs(f);

            // Line adjustment needs the transform mask and mode, which only IEldedexDeviceSettings
            // carries.
            var eldedexDeviceSettings = ds as IEldedexDeviceSettings;
            if (!ds.UseLineAdjustment || eldedexDeviceSettings == null)
                return;

            ds.BoxCal.AdjustLine(f,eldedexDeviceSettings.TransformMask , eldedexDeviceSettings.Mmode);

        }
    }
}
