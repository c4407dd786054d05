/*
 * Builds a frame processor from a copy of the session's device settings with sensor calibration
 * turned off. The flag is set on the object that CloneSettings returns, and the cast fails if that
 * object is not DeviceSettings.
 */
namespace BrisaVo.Core.Calibration.Zero
{
    using Sessions;
    using SDK.Api;

    internal class EldedexFrameProcessorFactory
    {
        private readonly IFrameProcessorFactory factory;

        public EldedexFrameProcessorFactory()
        {
            this.factory = SdkServiceLocator.FrameProcessorFactory();
        }

        public IFrameProcessor CreateRawToUs(ISession session)
        {
            var deviceSettings = session.Device.Settings;
            deviceSettings = (SDK.Devices.DeviceSettings)deviceSettings.CloneSettings();
            deviceSettings.UseSensorCalibration = false;
            var processor = this.factory.Create(deviceSettings);
            return processor;
        }
    }
}
