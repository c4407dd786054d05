namespace BrisaVo.SDK.Extensions
{
    public static class DoubleExtension
    {
        public static bool IsEqualTo(this double value, double other)
        {
            return value.IsApproximatelyEqual(other, 1e-9);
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
