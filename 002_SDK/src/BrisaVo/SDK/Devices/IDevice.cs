using System;
using BrisaVo.SDK.Api;

namespace BrisaVo.SDK.Devices
{
    /// <summary>
    /// A pressure plate: its settings, its identity, and the reading of frames from it.
    /// </summary>
    public interface IDevice : IDisposable
    {
        DeviceSettings Settings { get; set; }

        string FileName { get; set; }

        string GetSerialNumber();

        string GetFirmwareVersion();

        IDeviceInfo GetDeviceInfo();
    }
}
