/*
 * Tolerance and magnitude comparisons for doubles and floats, plus a saturating conversion to
 * ushort. The tolerance tests compare a - b with e. EmptyMarker has no members.
 */
using System;

internal sealed class EmptyMarker
{
}

internal static class NumericExtensions
{
    public static bool IsApproximatelyEqual(this double a, double b, double e)
    {
        bool flag = Math.Abs(a - b) < e;
        return flag;
    }

    public static bool IsApproximatelyEqualToNullable(this double a, double? b, double e)
    {
        bool flag = b != null && Math.Abs(a - b.Value) < e;
        return flag;
    }

    public static bool IsBelowWithTolerance(this double a, double b, double e)
    {
        // True only when a is below b by more than e. With a = 1.0 and b = 1.5, e = 0.1 gives
        // true, while e = 0.5 gives false.
        bool flag = a - b < -e;
        return flag;
    }

    public static bool IsAtMostWithTolerance(this double a, double b, double e)
    {
        bool flag = a - b <= e;
        return flag;
    }

    public static bool IsAtLeastWithTolerance(this double a, double b, double e)
    {
        // Inclusive at the edge: a = 1.0, b = 1.5 and e = 0.5 give -0.5 >= -0.5, which is true.
        bool flag = a - b >= -e;
        return flag;
    }

    public static bool IsWithinMagnitude(this double a, double b)
    {
        bool flag = Math.Abs(a) < b;
        return flag;
    }

    public static bool ExceedsMagnitude(this double a, double b)
    {
        bool flag = Math.Abs(a) > b;
        return flag;
    }

    /// <summary>
    /// The value counts as zero within e. With e = 0.001, a value of 0.0005 is not "not zero".
    /// </summary>
    public static bool IsNotZero(this float a, float e)
    {
        bool flag = Math.Abs(a) > e;
        return flag;
    }

    public static bool ExceedsMagnitudeSingle(this float a, float b)
    {
        bool flag = Math.Abs(a) > b;
        return flag;
    }

    public static bool DiffersBeyondTolerance(this double a, double b, double e)
    {
        bool flag = Math.Abs(a - b) > e;
        return flag;
    }

    public static ushort ToClampedUInt16(this double a)
    {
        // Values above 65535 saturate and negatives become 0. In range, Convert.ToUInt16 rounds to
        // even, so 2.5 gives 2 and 3.5 gives 4. NaN passes both checks and Convert throws
        // OverflowException.
        bool flag = a > 65535.0;
        ushort result;
        if (flag)
        {
            result = ushort.MaxValue;
        }
        else
        {
            a = ((a < 0.0) ? 0.0 : a);
            result = Convert.ToUInt16(a);
        }
        return result;
    }
}
