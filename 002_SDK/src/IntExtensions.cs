/*
 * Small int helpers for inclusive range checks and clamped conversion to ushort.
 */
using System;

internal static class IntExtensions
{
    /// <summary>
    /// Both bounds included.
    /// </summary>
    public static bool IsBetween(this int value, int from, int to)
    {
        return value >= from && value <= to;
    }

    /// <summary>
    /// Values above 65535 become 65535; negative values are not clamped and make Convert.ToUInt16
    /// throw OverflowException.
    /// </summary>
    public static ushort ToUInt16Saturated(this int value)
    {
        ushort result;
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
