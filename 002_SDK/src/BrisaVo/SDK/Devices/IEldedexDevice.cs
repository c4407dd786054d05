using System;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Devices
{
    /// <summary>
    /// A plate that is connected, read frame by frame or in batches, and copied.
    /// </summary>
    public interface IEldedexDevice : IDevice
    {
        AcquisitionDeviceState DeviceState { get; }

        Exception LastError { get; }

        void Connect();

        void Disconnect();

        IDataFrame ReadOne();

        int start();

        IDataFrame getLast();

        IDataFrame[] getAll();

        void Stop();

        IEldedexDevice Clone();
    }
}
