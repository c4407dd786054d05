/*
 * Gives the absolute gap in seconds between two DateTime values, so the order of the arguments
 * does not matter.
 */
namespace BrisaVo.SDK
{
    using System;

    internal static class DateTimeExtension
    {
        public static double DifferenceInSec(this DateTime first,
            DateTime second)
        {
            var delta = first - second;
            var diff = Math.Abs(delta.TotalSeconds);
            return diff;
        }
    }
}
