using System;

namespace BrisaVo.SDK.Devices
{
    /// <summary>
    /// Console app finder args.
    /// </summary>
    internal class FoundBadDeviceArgs
    {
        /// <summary>
        /// Holds a failed device's port name, its exception and a stop flag.
        /// </summary>
        public FoundBadDeviceArgs()
        {
        }

        /// <summary>
        /// Для диагностики в Exception.Data.Add("DevicePortName", Name).
        /// </summary>
        public string Name { get; set; }
        public Exception Exception { get; set; }
        public bool StopLoading { get; set; }
    }
}
