/*
 * Probes the port names "TCP:0" to "TCP:255" by connecting a device on each. It yields a location
 * for every port that connects or reports incompatible network settings. Find calls CheckPort
 * lazily, so probing stops once the caller stops enumerating.
 */
using System;
using System.Collections.Generic;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Exceptions;

internal sealed class PortFinder: IDevicePortFinder
{
    public IEnumerable<DeviceLocation> Find()
    {
        for (var a = 0; a <= 255; a++)
        {
            var location = CheckPort(a.ToString());
            if (location != null)
            {
                yield return location;
            }
        }
    }

    /// <summary>
    /// Проверить порт без проверки локации на соответствие критериям
    /// </summary>
    /// <param name="settingsPort">Хвост порта</param>
    /// <returns>Локация</returns>
    public DeviceLocation CheckPort(string settingsPort)
    {
        var settings = new EldedexSettings
        {
            Port = "TCP:" + settingsPort
        };
        try
        {
            using (var client = new EldedexDevice(settings))
            {
                client.Connect();
                return new DeviceLocation(settings.Port);
            }
        }
        catch (DeviceErrorException dee)
        {
            // Incompatible settings still show that a device answers on that port, so the port
            // counts as found.
            if (dee.ErrorCode == ErrorCode.E2100_NETWORK_DEVICE_SETTINGS_ARE_INCOMPATIBLE)
                return new DeviceLocation(settings.Port);
        }
        catch (Exception ex)
        {
            LogBridge.LogErrorWithException(ex, "Fail to check port by mask " + settings.Port + ".");
        }
        // Any other device error code, or any other logged failure, yields null, which Find skips.
        return null;
    }


}
