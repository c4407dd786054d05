using System;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Extensions;
using BrisaVo.SDK.Tools;

namespace BrisaVo.SDK.Devices.DataPcb
{
    /// <summary>
    /// Обертка над ответом от GetDeviceInfo.
    /// </summary>
    internal class DeviceInfoParser
    {
        public DeviceInfoParser()
        {
        }

        /// <summary>
        /// Empty text yields a DeviceInfo with two empty strings, but non-empty text without the
        /// serial-number parameter name throws EldedexException.
        /// </summary>
        public IDeviceInfo Parse(string text)
        {
            if (text.IsEmpty())
                return new DeviceInfo(string.Empty, string.Empty);

            if (text.IndexOf(DeviceConstants.SerialNumberParamName, StringComparison.Ordinal) == -1)
                throw new EldedexException(string.Format(Strings.ElementNotFoundInLine, text, DeviceConstants.SerialNumberParamName));

            string firmware = ParseFirmware(text);
            string serialNumber = new SerialNumberParser().Parse(text);

            var deviceInfo = new DeviceInfo(serialNumber, firmware);
            return deviceInfo;
        }

        private string ParseFirmware(string text)
        {
            string value = DeviceParameterParser.GetParamValue(text, 
                DeviceConstants.FirmwareParamName, DeviceConstants.SerialNumberParamName);
            
            // Trailing NUL characters are stripped before trimming, so padding in the device reply
            // does not end up in the version.
            value = value?.TrimEnd('\0').Trim();

            value = NormalizeFirmwareVersion(value);
            
            // A missing firmware value becomes an empty string, never null.
            return value ?? string.Empty;
        }

        /// <summary>
        /// До версии 3.8.53 возвращался серийный номер.
        /// С версии 3.8.53 возвращается версия прошивки в формате вида 0#.##.##
        /// Исправить эту ошибку возможности нет, поэтому приходится делать обходной маневр.
        /// </summary>
        private string NormalizeFirmwareVersion(string value)
        {
            if (value.IsEmpty())
                return value;

            // A value ending in '#' or whose first five characters parse as an integer is reported
            // as version "3.8.53".
            if (value.EndsWith("#") || (value.Length >= 5 && int.TryParse(value.Substring(0, 5), out _)))
                return "3.8.53";

            return value;
        }
    }
}
