/*
 * Extracts the serial number field from a device info string by stripping trailing NUL characters
 * and surrounding whitespace, and returns null when IsEmpty reports the value empty.
 */
using System;
using BrisaVo.SDK.Tools;
using BrisaVo.SDK.Extensions;
using BrisaVo.SDK.LightSources;

namespace BrisaVo.SDK.Devices
{
    internal class SerialNumberParser
    {
        public SerialNumberParser()
        {

        }

        public string Parse(string deviceId)
        {
            string value = (DeviceParameterParser.GetParamValue(deviceId, HardwareVersionParser.SerialNumberField, CommonRegexPatterns.AlphaNumericWithFormatSymbols)?
                            .TrimEnd(new char[] { '\0' }).Trim());
            return value.IsEmpty() ? null : value;
        }
    }
}
