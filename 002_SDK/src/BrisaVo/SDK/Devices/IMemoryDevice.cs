using BrisaVo.SDK.Devices.DataPcb;

namespace BrisaVo.SDK.Devices
{
    /// <summary>
    /// A device whose memory block has been read.
    /// </summary>
    internal interface IMemoryDevice
    {
        Memory _memory { get; }
    }
}
