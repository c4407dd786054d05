/*
 * Gives double comparisons and ushort clamping shorter names. Each method forwards to a helper,
 * and the overloads without a tolerance argument use 1e-9.
 */
namespace BrisaVo.SDK.Extensions
{
    public static class DoubleExtension
    {
        public static bool IsEqualTo(this double value, double other)
        {
            return value.IsApproximatelyEqual(other, 1e-9);
        }

        public static bool IsEqualTo(this double value, double other, double eps)
        {
            return value.IsApproximatelyEqual(other, eps);
        }

        public static bool IsNotEqualTo(this double value, double other, double eps)
        {
            return value.DiffersBeyondTolerance(other, eps);
        }

        public static bool IsZero(this double value)
        {
            // Goes through IsEqualTo, so zero is tested with the same 1e-9 tolerance as other
            // equality checks.
            return value.IsEqualTo(0);
        }

        public static bool IsZero(this double value, double eps)
        {
            return value.IsApproximatelyEqual(0, eps);
        }

        /// <summary>
        /// Less by more than 1e-9.
        /// </summary>
        public static bool IsLess(this double value, double other)
        {
            return value.IsBelowWithTolerance(other, 1e-9);
        }

        /// <summary>
        /// Always uses 1e-9; only IsEqualTo, IsNotEqualTo and IsZero have overloads that take a
        /// tolerance.
        /// </summary>
        public static bool IsEqualOrBigger(this double value, double other)
        {
            return value.IsAtLeastWithTolerance(other, 1e-9);
        }

        /// <summary>
        /// Rounded and held within 0..65535.
        /// </summary>
        public static ushort ToUShort(this double value)
        {
            return value.ToClampedUInt16();
        }
    }
}
