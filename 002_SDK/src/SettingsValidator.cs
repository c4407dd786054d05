/*
 * Checks that device headers agree with the requested settings and throws DeviceErrorException on
 * the first mismatch. A single device is checked for gain, delay, frame location and data size.
 * Several devices are checked only for gain and delay, and not at all in Processed UDP mode.
 */
using BrisaVo.SDK;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Exceptions;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

internal sealed class SettingsValidator
{
    #region Functions
    public void ValidateSettings(IEnumerable<DeviceHeader> devices, EldedexSettings settings)
    {
        var list = devices.ToList();
        // Zero devices take the multiple-device path, where the loop finds nothing to check.
        if (list.Count == 1)
            this.ValidateSingle(list.First(), settings);
        else
            ValidateMultiple(list, settings);
    }

    private void ValidateGainDelay(IList<DeviceHeader> devices, EldedexSettings settings)
    {
        foreach (var device in devices)
        {
            // One message per device serves for both its gain and its delay errors.
            var um = UserMessage.IncorrectDeviceSettings(device.Address);

            // PcbData.gain must be "Gain" followed by the number, so "Gain5" gives 5. Text that
            // byte.TryParse rejects leaves 0, and that 0 is what gets compared.
            if (!device.PcbData.gain.StartsWith(nameof(settings.Gain)))
                throw new DeviceErrorException(ErrorCode.E2100_NETWORK_DEVICE_SETTINGS_ARE_INCOMPATIBLE, um, $"Your {nameof(settings.Gain)} is {device.PcbData.gain}. Expected {nameof(settings.Gain)}X");
            byte gain;
            byte.TryParse(device.PcbData.gain.Substring(nameof(settings.Gain).Length), out gain);
            if (gain != settings.Gain)
                throw new DeviceErrorException(ErrorCode.E2100_NETWORK_DEVICE_SETTINGS_ARE_INCOMPATIBLE, um, $"Your {nameof(settings.Gain)} is {gain}. Expected {settings.Gain}");

            // Delay text follows the same pattern, prefixed with "Delay".
            if (!device.PcbData.delay.StartsWith(nameof(settings.Delay)))
                throw new DeviceErrorException(ErrorCode.E2100_NETWORK_DEVICE_SETTINGS_ARE_INCOMPATIBLE, um, $"Your {nameof(settings.Delay)} is {device.PcbData.delay}. Expected {nameof(settings.Delay)}X");
            byte delay;
            byte.TryParse(device.PcbData.delay.Substring(nameof(settings.Delay).Length), out delay);
            if (delay != settings.Delay)
                throw new DeviceErrorException(ErrorCode.E2100_NETWORK_DEVICE_SETTINGS_ARE_INCOMPATIBLE, um, $"Your {nameof(settings.Delay)} is {delay}. Expected {settings.Delay}");

        }
    }
    private void ValidateMultiple(IList<DeviceHeader> devices, EldedexSettings settings)
    {
        if (settings.UdpMode == UdpStreamingMode.Processed)
            return;

        this.ValidateGainDelay(devices, settings);
    }
    private void ValidateSingle(DeviceHeader device, EldedexSettings settings)
    {
        ValidateGainDelay(new[] { device }, settings);
        var message = UserMessage.IncorrectDeviceSettings(device.Address);

        // Location and size are compared as whole System.Drawing values, so one differing
        // coordinate is enough to fail.
        Point location = new Point((int)device.Frame.location_x, (int)device.Frame.location_y);
        if (location != settings.FrameLocation)
            throw new DeviceErrorException(message, $"Your {nameof(settings.FrameLocation)} is {location}. Expected {settings.FrameLocation}");

        var size = new Size((int)device.Device.data_width, (int)device.Device.data_height);
        if (size != settings.DeviceSize)
            throw new DeviceErrorException(message, $"Your {nameof(settings.DeviceSize)} is {size}. Expected {settings.DeviceSize}");

    }
    #endregion
}
