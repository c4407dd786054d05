/*
 * Creates FrameProcessor instances behind IFrameProcessor, either from values a caller passes or
 * from a device's settings, active range and player pressure units.
 */
using BrisaVo.Core.Devices;
using BrisaVo.Core.Extensions;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Api;

namespace BrisaVo.Core.Sessions
{
    public class FrameProcessorFactory
    {
        public FrameProcessorFactory() { }

        /// <summary>
        /// Takes the pressure units from the device's player settings as they are at the moment of
        /// this call.
        /// </summary>
        public IFrameProcessor Create(IEldedexDevice device)
        {
            var settings = device.GetPlayerSettings();
            var processor = new FrameProcessor(device.Settings,
                                               device.GetActiveRange(),
                                               settings.PressureUnits);
            return processor;
        }

        public IFrameProcessor Create(DeviceSettings settings, ThresholdRange activeRange,
                                      BrisaVoPressureUnits pressureUnits)
        {
            IFrameProcessor res = new FrameProcessor(settings, activeRange, pressureUnits);
            return res;
        }
    }
}
