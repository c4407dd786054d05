/*
 * Holds the serial number, firmware version and chip info read from device info strings, and maps
 * them to a BrisaVoDeviceVersion. Every string passed to AttachInfo must contain "Hardware". A
 * string with neither a firmware version nor a serial number is treated as legacy and parsed into
 * a ChipInfo; otherwise the firmware and serial are stored. The two-argument constructor attaches
 * the id first and the info second, and a serial number that is already set can only be attached
 * again with the same value.
 */
using System;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.DataPcb;
using BrisaVo.SDK.Tools;
using BrisaVo.SDK.Extensions;

namespace BrisaVo.SDK.Devices
{
    internal class DataPcbInfo
    {
        private string _serialNumber;
        private string _firmwareVersion;
        private ChipInfo _chip;

        public DataPcbInfo(string deviceId)
        {
            AttachInfo(deviceId);
        }

        public DataPcbInfo(string deviceId, string deviceInfo)
            : this(deviceId)
        {
            AttachInfo(deviceInfo);
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
        }

        private void AttachSerialNumber(string value)
        {
            // A different serial arriving after a non-empty one throws instead of replacing it.
            _serialNumber = AssignIfNotEqual(_serialNumber, value, nameof(DataPcbInfo));
        }

        public bool HasValidSerialNumber
        {
            get
            {
                int serinalNumberInt;
                // Only a positive integer counts: null, "0", "-3" and "12a" all give false.
                bool result = int.TryParse(SerialNumber, out serinalNumberInt) && ((serinalNumberInt > 0));
                return result;
            }
        }

        public string FirmwareVersion
        {
            get { return _firmwareVersion; }
        }

        private void AttachFirmwareVersion(string value)
        {
            // Firmware is overwritten on each attach, with no conflict check.
            _firmwareVersion = TrimNumberPostfix(value);
        }

        private string TrimNumberPostfix(string input)
        {
            int intValue;
            // A value ending in "_greenuniv" or starting with five digits is collapsed to one
            // shared firmware name, which EldedexDeviceVersion then maps to EldeDex32V3.
            var useSarSshFormat = input != null
                && (input.EndsWith("_greenuniv") || (input.Length >= 5 && int.TryParse(input.Substring(0, 5), out intValue)));
            // For example, "12345abc" starts with five digits and becomes "saw/sshz", "1234" is
            // too short and is returned unchanged, and null stays null.
            return useSarSshFormat ? "saw/sshz" : input;
        }

        private string AssignIfNotEqual(string current, string assigning, string propertyName)
        {
            // The first assignment, or any assignment over an empty value, always passes, as does
            // repeating the same value; any other value over a non-empty one throws, including
            // null.
            bool attachingDifferentValue = current != assigning && !string.IsNullOrEmpty(current);
            if (attachingDifferentValue)
            {
                throw new EldedexException(string.Format(DeviceInfoFormatErrorMessages.AttachingAnotherValueMessageFormat, propertyName, current, assigning));
            }
            return assigning;
        }

        public ChipInfo Chip
        {
            get { return _chip; }
        }

        private void AttachChip(ChipInfo value)
        {
            _chip = value;
        }

        public BrisaVoDeviceVersion EldedexDeviceVersion
        {
            get
            {
                // The checks run in order, so the 64-bit firmware match wins over the chip check,
                // and anything unmatched falls through to AnyCompatibleDevice.
                if (this.FirmwareVersion == "sphxx6/saw4")
                    return BrisaVoDeviceVersion.EldeDex64V4;
                if (Chip?.HardwareVersion == "X5/hx")
                    return BrisaVoDeviceVersion.EldeDex32V3;
                if (this.FirmwareVersion == "saw/sshz")
                    return BrisaVoDeviceVersion.EldeDex32V3;

                return BrisaVoDeviceVersion.AnyCompatibleDevice;
            }
        }

        public static DataPcbInfo Parse(string deviceId)
        {
            // A null or empty id returns null rather than reaching AttachInfo's format check.
            return string.IsNullOrEmpty(deviceId) ? null : new DataPcbInfo(deviceId);
        }

        public void AttachInfo(string deviceInfo)
        {
            // The search is ordinal and therefore case-sensitive.
            if (deviceInfo.IndexOf("Hardware", StringComparison.Ordinal) == -1)
                throw new EldedexException(string.Format(DeviceInfoFormatErrorMessages.WrongDeviceInfoFormatMessage, deviceInfo, "Hardware"));

            string firmwareVersion = ParseFirmwareVersion(deviceInfo);
            string serialNumber = new SerialNumberParser().Parse(deviceInfo);
            bool deviceInfoHasLegacyValueOnly = string.IsNullOrWhiteSpace(firmwareVersion)
                && string.IsNullOrWhiteSpace(serialNumber);

            if (deviceInfoHasLegacyValueOnly)
            {
                // Legacy input replaces only the chip and leaves any stored firmware and serial
                // unchanged.
                AttachChip(ChipInfo.Parse(deviceInfo));
            }
            else
            {
                AttachFirmwareVersion(firmwareVersion);
                AttachSerialNumber(serialNumber);
            }
        }

        private string ParseFirmwareVersion(string deviceInfo)
        {
            // The null-conditional keeps a missing field as null; otherwise trailing NUL
            // characters are stripped and then surrounding whitespace.
            string f = DeviceParameterParser.GetParamValue(deviceInfo, HardwareVersionParser.FirmwareVersionField, CommonRegexPatterns.AlphaNumericWithFormatSymbols)?
              .TrimEnd(new char[] { '\0' }).Trim();
            return f;
        }
    }
}
