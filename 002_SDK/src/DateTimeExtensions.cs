/*
 * Absolute difference between two DateTime values in seconds, fractions included, whichever comes
 * first.
 */
using System;

internal static class DateTimeExtensions
{
    #region Functions
    public static double SecondsBetween(this DateTime first, DateTime second)
    {
        var diff = first - second;
        var result = Math.Abs(diff.TotalSeconds);
        return result;
    }
    #endregion
}
