using System;

internal static class IntExtensions
{
    public static ushort ToUInt16Saturated(this int value)
    {
        ushort result;
        // Values above the ushort range clamp to 65535; negative values still throw from Convert.
        if (value > 65535.0)
        {
            result = 65535;
        }
        else
        {
            result = Convert.ToUInt16(value);
        }
        return result;
    }
}
