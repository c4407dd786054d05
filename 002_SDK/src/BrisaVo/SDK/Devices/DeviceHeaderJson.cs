/*
 * Lists the UDP compression modes and lays out a device header record: identity strings, PCB and
 * core status, calibration and transform flags, compression type, geometry, frame region and
 * maximum values.
 */
using System;
using System.Runtime.InteropServices;

namespace BrisaVo.SDK.Devices
{
    internal enum UdpCompressionMode
    {

        Uncompressed = 0,

        Compression_1 = 1,

    }

    /// <summary>
    /// Sequential layout with Pack 1 keeps the fields in declared order, with no padding between
    /// them when marshaled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct DeviceHeaderJson
    {
        public String signature;
        public String serial;
        public String firmware;
        public DeviceHeader.PcbData2 data_pcb;
        public CoreJson core;
        public byte transform_flag;
        public byte sensorCal_flag;
        public byte boxCal_flag;
        public byte compression_type;
        public DeviceHeader.SensorGeometry device;
        public DeviceHeader.FrameRegion frame;
        public uint max_pseudo_psi;
        public float max_psi;

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CoreJson
        {
            public byte running;
            public byte error;
        }
    }
}
