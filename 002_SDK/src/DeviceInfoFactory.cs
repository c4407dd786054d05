using System;
using System.Linq;
using System.Text;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Tools;

internal sealed class DeviceInfoFactory
{
    public IDeviceInfo CreateDeviceInfo(string data)
    {
        // Empty input gives a device info with empty ID and version and no error check.
        if (StringExtensions.IsNullOrEmptyString(data))
        {
            return new BrisaVo.SDK.Devices.DataPcb.DeviceInfo(string.Empty, string.Empty, 0, 0);
        }

        var version = GetVersion(data);
        // The device ID is taken from the reply by the port name parser.
        var stm32Uid = new PortNameParser().ParsePortName(data);

        ThrowOnErrors(data, stm32Uid, version);

        return new BrisaVo.SDK.Devices.DataPcb.DeviceInfo(stm32Uid, version, 0, 0);
    }

    /// <summary>
    /// Бросить исключение при обнаружении ошибки в принимаемой информации
    /// </summary>
    /// <param name="data">Данные</param>
    /// <param name="stm32Uid">STM32_UID</param>
    /// <param name="version">Версия</param>
    private void ThrowOnErrors(string data, string stm32Uid, string version)
    {
        // A reply that holds either of two markers is an error: a run of twenty 0xFF bytes from an
        // abnormal device, or the logger's text header. ASCII decoding turns each 0xFF byte into
        // '?'.
        var abnormalDevice =
            Encoding.ASCII.GetString(new []{ 255, 255, 255, 255,255 ,255,255,255,255,255,255,255,255,255,255,255,255,255,255,255 }.Select(x=>(byte)x).ToArray());

        var loggerDevice = "????-??-?? ??:?? ? - <" + Environment.NewLine;

        if (data.IndexOf(abnormalDevice, StringComparison.Ordinal) != -1 ||
            data.IndexOf(loggerDevice, StringComparison.Ordinal) != -1)
        {
            throw new EldedexException("Invalid version string.");
        }
    }

    /// <summary>
    /// Получить версим прибора
    /// </summary>
    /// <param name="data">Данные</param>
    /// <returns>Версия</returns>
    private string GetVersion(string data)
    {
        // The version is the text between the "V_USB:" and "SPI1:" labels, with trailing NUL
        // characters and surrounding white space removed.
        var deviceLabel = DeviceParameterParser
            .GetParamValue(data, "V_USB:", "SPI1:")
            ?.TrimEnd('\0')
            .Trim();

        deviceLabel = NormalizeVersion(deviceLabel);

        return deviceLabel ?? string.Empty;
    }

    /// <summary>
    /// Нормализовать версию
    /// </summary>
    /// <param name="version">Версия</param>
    private string NormalizeVersion(string version)
    {
        if (StringExtensions.IsNullOrEmptyString(version))
        {
            return version;
        }

        // A version ending in "DX", or one whose first five characters parse as an integer (for
        // example "12345..."), is reported as "0.9.6".
        if (version.EndsWith("DX") || (version.Length >= 5 && int.TryParse(version.Substring(0,5), out var _)))
        {
            return "0.9.6";
        }

        return version;
    }
}
