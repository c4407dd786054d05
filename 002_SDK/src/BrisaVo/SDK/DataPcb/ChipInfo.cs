/*
 * Builds a chip description from a text response by reading hardware and firmware version values
 * through DeviceParameterParser. The constructor is private, so Parse is the only way to get an
 * instance. Parse reads both values and returns null when neither is found, so any instance it
 * returns has at least one non-blank version.
 */
using System;
using System.Diagnostics;
using BrisaVo.SDK.Tools;

namespace BrisaVo.SDK.DataPcb
{
    internal class ChipInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string hardwareVersion;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string firmwareVersion;


        private ChipInfo(string chipInfoResponse)
        {
            HardwareVersion = this.ParseHardwareVersion(chipInfoResponse);
            FirmwareVersion = this.ParseFirmwareVersion(chipInfoResponse);
        }

        public string HardwareVersion
        {
            get
            {
                return hardwareVersion;
            }
            private set
            {
                hardwareVersion = value;
            }
        }

        public string FirmwareVersion
        {
            get
            {
                return firmwareVersion;
            }
            private set
            {
                firmwareVersion = value;
            }
        }

        private bool ChipInfoParsed
        {
            get
            {
                // True if either version is non-blank, so a response with only a firmware version
                // still counts as parsed.
                return !string.IsNullOrWhiteSpace(HardwareVersion)
                    || !string.IsNullOrWhiteSpace(FirmwareVersion);
            }
        }

        public static ChipInfo Parse(string chipInfoResponse)
        {
            ChipInfo ci = new ChipInfo(chipInfoResponse);
            if (!ci.ChipInfoParsed)
            {
                // Callers get null rather than an empty object and must check for it.
                return null;
            }
            return ci;
        }

        private string ParseHardwareVersion(string chipInfoResponse)
        {
            string result = DeviceParameterParser.GetParamValue(chipInfoResponse, "Hardware", "Version");
            return result;
        }

        private string ParseFirmwareVersion(string chipInfoResponse)
        {
            string result = DeviceParameterParser.GetParamValue(chipInfoResponse, "Firmware", "Version");
            return result;
        }
    }
}
