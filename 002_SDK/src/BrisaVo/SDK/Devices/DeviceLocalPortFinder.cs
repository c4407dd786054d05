/*
 * Discovers serial-port devices in two stages. First it asks WMI for the DeviceID of every
 * Win32_SerialPort. It then opens an EldedexDevice on each port and keeps only the ports that
 * report a serial number or a firmware version. Any failure on a port is logged and that port
 * skipped, so the scan continues. A failed WMI query produces an empty port list and therefore no
 * locations.
 */
using System;
using System.Collections.Generic;
using System.Management;
using BrisaVo.SDK.Extensions;
using BrisaVo.SDK.Tools;

namespace BrisaVo.SDK.Devices
{
    /// <summary>
    /// COM-ports list finder.
    /// </summary>
    internal class DeviceLocalPortFinder : IDevicePortFinder
    {
        public DeviceLocalPortFinder()
        {
        }

        public IEnumerable<DeviceLocation> Find()
        {
            var portList = GetPortList();
            var locations = new List<DeviceLocation>();

            // A single settings object is reused, with only Port overwritten before each device is
            // created.
            var settings = new EldedexSettings();
            
            foreach (var name in portList)
            {
                settings.Port = name;
                
                try
                {
                    using (var device = new EldedexDevice(settings))
                    {
                        var serialNumber = device.GetSerialNumber();
                        var firmwareVersion = device.GetFirmwareVersion();
                        
                        // A port that answers with both values empty is treated as not being such
                        // a device and is dropped.
                        if (serialNumber.IsNotEmpty() || firmwareVersion.IsNotEmpty())
                            locations.Add(new DeviceLocation(name, serialNumber, firmwareVersion));
                    }
                }
                catch (Exception e)
                {
                    Logger.Error(e, string.Format(Strings.InitingDeviceError, name));
                }
            }

            return locations;
        }

        private List<string> GetPortList()
        {
            var portList = new List<string>();

            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT * FROM WIN32_SerialPort"))
                {
                    foreach (var comPortObject in searcher.Get())
                    {
                        // DeviceID holds the port name, such as "COM3", which is passed on as the
                        // device port.
                        portList.Add(comPortObject.Properties["DeviceID"].Value.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            return portList;
        }
    }
}
