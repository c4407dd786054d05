/*
 * Finds devices on serial ports. It lists serial port device IDs through WMI's Win32_SerialPort
 * class, opens each port with DeviceFactory, and reports the ports where the device returns a
 * serial number or firmware version. Find is lazy, so ports are probed one at a time only as the
 * caller enumerates. Errors while probing a port or querying WMI are logged through LogBridge and
 * skipped instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Management;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices;

internal sealed class DevicePortFinder : IDevicePortFinder
{
    public IEnumerable<DeviceLocation> Find()
    {
        foreach (string port in GetUSBSerialPortsPaths())
        {
            DeviceLocation deviceLocation = CheckPort(port);  
            if (deviceLocation != null) 
                yield return deviceLocation;
        }
    }

    public DeviceLocation CheckPort(string port)
    {
        EldedexSettings settings = new EldedexSettings
        {
            Port = port
        };

        try
        {
            // The using block disposes the device before the location is returned, including on
            // the success path.
            using (IDevice device = new DeviceFactory().CreateFromSettings(settings))
            {
                string serialNumber = device.GetSerialNumber();
                string firmwareVersion = device.GetFirmwareVersion();
                int productId = device.GetDeviceInfo().ProductId;
                int typeId = device.GetDeviceInfo().ParameterB;

                // Either string being non-empty is enough to accept the port.
                if (StringExtensions.IsNotNullOrEmptyString(serialNumber) || StringExtensions.IsNotNullOrEmptyString(firmwareVersion))
                    return new DeviceLocation(port, serialNumber, firmwareVersion, productId);
            }
        }
        catch (Exception e)
        {
            LogBridge.LogErrorWithException(e, "An error has occured while trying to connect to a device on port(" + port + ").");
        }
        return null;
    }
    
    private List<string> GetUSBSerialPortsPaths()
    {
        List<string> portPaths = new List<string>();
        try
        {
            using (ManagementObjectSearcher comSearcher = new ManagementObjectSearcher("select * from Win32_SerialPort"))
            {
                foreach (ManagementObject mObject in comSearcher.Get())
                {
                    portPaths.Add(mObject.Properties["DeviceID"].Value.ToString());
                }
            }
        }
        catch (Exception e)
        {
            LogBridge.LogErrorException(e);
        }

        return portPaths;
    }
}
