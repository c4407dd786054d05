/*
 * Parses a device's parameter response into width, height, gain, delay, mode, an enabled flag and
 * whether readings use ohms, and compares two such sets by value. Each field is read through
 * DeviceParameterParser under a parameter name from StringPool. Width, height, gain and mode are
 * required, while delay and the enabled flag fall back to 0. The unit flag depends on which of two
 * marker parameters is present, checked in a fixed order, and a response with neither is rejected.
 * TryCreate turns a null or empty response into null instead of an exception.
 */
using System;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Tools;

internal sealed class DeviceParameters : IEquatable<DeviceParameters>
{
    private readonly int _width;
    private readonly int _height;
    private readonly int _gain;
    private readonly int _delay;
    private readonly Mmode _mode;
    private readonly bool _isEnabled;

    public readonly bool UsesOhm;

    public DeviceParameters(string response)
    {
        // A missing required parameter throws UnexpectedDeviceResponseException naming it. A
        // non-numeric value makes int.Parse throw FormatException.
        _width = ReadInt(response, StringPool.GetString(-854589133), false, null);
        _gain = ReadInt(response, StringPool.GetString(-854589174), true, null);
        _delay = ReadInt(response, StringPool.GetString(-854589179), true, 0);
        _height = ReadInt(response, StringPool.GetString(-854589156), false, null);
        _mode = (Mmode)ReadInt(response, StringPool.GetString(-854589161), false, null);
        // Only a value of exactly 1 counts as enabled. A missing parameter reads as 0 and so as
        // disabled.
        _isEnabled = ReadInt(response, StringPool.GetString(-854588946), false, 0) == 1;

        // If both markers are present, the first one wins and UsesOhm is false.
        if (DeviceParameterParser.DoesParameterExist(response, StringPool.GetString(-854588935)))
        {
            UsesOhm = false;
        }
        else if (DeviceParameterParser.DoesParameterExist(response, StringPool.GetString(-854588941)))
        {
            UsesOhm = true;
        }
        else
        {
            throw CreateResponseException(response, StringPool.GetString(-854588982));
        }
    }

    public int GetWidth()
    {
        return _width;
    }

    public int GetHeight()
    {
        return _height;
    }

    public int GetGain()
    {
        return _gain;
    }

    public int GetDelay()
    {
        return _delay;
    }

    public Mmode GetMode()
    {
        return _mode;
    }

    public bool IsEnabled()
    {
        return _isEnabled;
    }

    public static DeviceParameters TryCreate(string response)
    {
        if (string.IsNullOrEmpty(response))
            return null;
        return new DeviceParameters(response);
    }

    private Exception CreateResponseException(string response, string parameterName)
    {
        Exception exception = new UnexpectedDeviceResponseException(
            StringPool.GetString(-854588967) + Environment.NewLine + response + Environment.NewLine +
            StringPool.GetString(-854588993) + parameterName);
        return exception;
    }

    private int ReadInt(string response, string parameterName, bool stripSuffix, int? defaultValue)
    {
        string value = DeviceParameterParser.GetParamValue(response, parameterName, StringPool.GetString(-854589031));
        if (value == null)
        {
            if (!defaultValue.HasValue)
                throw CreateResponseException(response, parameterName);
            return defaultValue.Value;
        }

        // Gain and delay values may carry a suffix, which is removed before parsing.
        if (stripSuffix)
            value = value.Replace(StringPool.GetString(-854589039), string.Empty);

        return int.Parse(value);
    }

    public bool Equals(DeviceParameters other)
    {
        // UsesOhm is not compared, so two sets that differ only in that flag are equal.
        return other != null
               && GetWidth() == other.GetWidth()
               && GetGain() == other.GetGain()
               && GetDelay() == other.GetDelay()
               && GetHeight() == other.GetHeight()
               && IsEnabled() == other.IsEnabled()
               && GetMode() == other.GetMode();
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as DeviceParameters);
    }

    public override int GetHashCode()
    {
        // The shifted fields overlap; for example, gain 1 and delay 4 both give 64. Width is not
        // included. Such collisions only affect hashing speed, because Equals makes the final
        // decision.
        return GetGain() << 6 | GetDelay() << 4 | GetHeight() << 2 | (int)GetMode();
    }
}
