using System;
using System.Runtime.InteropServices;

namespace BrisaVo.SDK.Devices
{
    /// <summary>
    /// The numbers are the values found in compression_type.
    /// </summary>
    internal enum UdpCompressionMode
    {

        Uncompressed = 0,

        Compression_1 = 1,

    }

    /// <summary>
    /// With Pack = 1 there is no padding between fields, so the field order and types set the
    /// layout and must not be reordered.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct NetworkDeviceStatusResponse
    {
        /// <summary>
        /// The String fields need marshalling attributes before they have a fixed size in the
        /// layout.
        /// </summary>
        public String signature;
        public String serial;
        public String firmware;
        public NetworkDeviceStatus.data_pcb_type data_pcb;
        public CoreType core;
        public byte transform_flag;
        public byte sensorCal_flag;
        public byte boxCal_flag;
        public byte compression_type;
        public NetworkDeviceStatus.device_type device;
        public NetworkDeviceStatus.frame_type frame;
        public uint max_pseudo_psi;
        public float max_psi;

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CoreType
        {
            public byte running;
            public byte error;
        }
    }
}
