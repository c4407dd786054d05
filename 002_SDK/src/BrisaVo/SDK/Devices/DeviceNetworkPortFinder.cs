/*
 * Discovers network devices through NetworkDevicesSearcher and confirms each one by connecting an
 * EldedexDevice at the server port mask plus its IP. Only devices whose Connect succeeds are
 * returned; failures are logged and skipped.
 */
using System;
using System.Collections.Generic;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Tools;

namespace BrisaVo.SDK.Devices
{
    /// <summary>
    /// Ethernet-devices list finder.
    /// </summary>
    internal class DeviceNetworkPortFinder : IDevicePortFinder
    {
        public DeviceNetworkPortFinder()
        {
        }

        public IEnumerable<DeviceLocation> Find()
        {
            var devicesList = new List<DeviceLocation>();

            var statusesList = NetworkDevicesSearcher.GetDevicesList(NetworkDevicesSearcher.SensorEdgeCheck.byStatus, 5, 1000, 600, 1);

            var settings = new EldedexSettings();
            
            foreach (var item in statusesList)
            {
                settings.Port = DeviceConstants.ServerPortNameMask + item.IP;

                try
                {
                    using (var device = new EldedexDevice(settings))
                    {
                        device.Connect();

                        // Only the port name is recorded; unlike the serial-port finder, no serial
                        // number or firmware is read.
                        devicesList.Add(new DeviceLocation(settings.Port));
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e, string.Format(Strings.InitingDeviceError, settings.Port));
                }
            }

            return devicesList;
        }
    }
}
