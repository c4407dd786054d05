/*
 * Holds the description a device sends about itself, parsed from its JSON reply and paired with
 * the IP address it came from. Every value is copied once in the constructor into readonly fields,
 * so a header never changes after it is built. The Get methods return the same values as the
 * public fields, and the core state is reachable only through GetCore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Devices;

internal struct DeviceHeader
{
    public readonly System.Net.IPAddress Address;
    public readonly string Signature;
    public readonly string Serial;
    public readonly string Firmware;
    public readonly DeviceHeader.PcbData2 PcbData;

    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly DeviceHeader.CoreState _core;

    public readonly byte TransformFlag;
    public readonly byte SensorCalFlag;
    public readonly byte BoxCalFlag;
    public readonly byte CompressionType;
    public readonly DeviceHeader.SensorGeometry Device;
    public readonly DeviceHeader.FrameRegion Frame;
    public readonly uint MaxPseudoPsi;
    public readonly float MaxPsi;

    public DeviceHeader(System.Net.IPAddress ip, string json)
    {
        // If the text is the JSON literal null, Newtonsoft returns null and the reads below throw
        // NullReferenceException.
        var deviceInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<DeviceHeaderJson>(json);
        Address = ip;
        Signature = deviceInfo.signature;
        Serial = deviceInfo.serial;
        Firmware = deviceInfo.firmware;
        PcbData = deviceInfo.data_pcb;
        // Only the core part is converted into a new type here; the other nested parts are
        // assigned as they come from the JSON object.
        _core = new CoreState(deviceInfo.core);
        TransformFlag = deviceInfo.transform_flag;
        SensorCalFlag = deviceInfo.sensorCal_flag;
        BoxCalFlag = deviceInfo.boxCal_flag;
        CompressionType = deviceInfo.compression_type;
        Device = deviceInfo.device;
        Frame = deviceInfo.frame;
        MaxPseudoPsi = deviceInfo.max_pseudo_psi;
        MaxPsi = deviceInfo.max_psi;
    }

    public string GetSerial()
    {
        var serialNumber = Serial;
        return serialNumber;
    }

    public string GetFirmware()
    {
        var firmware = Firmware;
        return firmware;
    }

    public DeviceHeader.CoreState GetCore()
    {
        return _core;
    }

    public byte GetTransformFlag()
    {
        var transformFlag = TransformFlag;
        return transformFlag;
    }

    public byte GetCompressionType()
    {
        var compressionType = CompressionType;
        return compressionType;
    }

    public struct CoreState
    {
        /// <summary>
        /// The private setters let the constructor assign these properties; nothing else in the
        /// struct changes them.
        /// </summary>
        public byte Running { get; private set; }

        public byte Error { get; private set; }

        public CoreState(DeviceHeaderJson.CoreJson coreInfo)
        {
            Running = coreInfo.running;
            Error = coreInfo.error;
        }

        /// <summary>
        /// Only the error code decides: a core with any Running value counts as operational while
        /// Error is 0.
        /// </summary>
        public bool IsOperational()
        {
            return Error == 0;
        }

        /// <summary>
        /// For Running 1 and Error 3 the text is "Core: Running: 1, Error: 3, Core error: Error 3".
        /// An error of 0 ends in "Core error: None".
        /// </summary>
        public override string ToString()
        {
            var core = string.Format("Core: Running: {0}, Error: {1}", Running, Error);
            var isRunning = Running == 0;

            if (isRunning)
            {
                core += ", Running now";
            }

            var text = core + ", Core error: " + CoreErrors.GetName(Error);
            return text;
        }
    }

    public struct PcbData2
    {
        public string Model;
        public string status;
        public string Revision;
        public string delay;
        public string Channel;
        public string gain;
        public string Bias;
        public string Mode;
        public string Zone;
    }

    /// <summary>
    /// Sensor size in sensels, as bytes so at most 255 each way, and in physical units as floats.
    /// </summary>
    public struct SensorGeometry
    {
        public byte data_height;
        public byte data_width;
        public float phy_height;
        public float phy_width;
    }

    /// <summary>
    /// Position and size of the frame region, each a byte from 0 to 255.
    /// </summary>
    public struct FrameRegion
    {
        public byte location_x;
        public byte location_y;
        public byte height;
        public byte width;
    }
}
