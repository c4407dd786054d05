/*
 * Extracts the serial-number parameter value from device-info text through DeviceParameterParser,
 * stripping trailing NUL characters and surrounding whitespace.
 */
using BrisaVo.SDK.Extensions;
using BrisaVo.SDK.Tools;

namespace BrisaVo.SDK.Devices.DataPcb
{
    /// <summary>
    /// Обертка над ответом от GetDeviceInfo.
    /// </summary>
    internal class SerialNumberParser
    {
        public SerialNumberParser()
        {
        }

        public string Parse(string text)
        {
            string value = DeviceParameterParser.GetParamValue(text, 
                DeviceConstants.SerialNumberParamName, DeviceConstants.FirmwareParamName);

            value = value?.TrimEnd('\0').Trim();
            // Null, empty or trimmed-to-nothing values come back as null, whereas the firmware
            // path returns an empty string.
            return value.IsEmpty() ? null : value;
        }
    }
}
