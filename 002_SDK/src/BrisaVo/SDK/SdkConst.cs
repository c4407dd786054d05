namespace BrisaVo.SDK
{
    internal static class SdkConst
    {
        /// <summary>
        /// The value a sensel is set to when its reading is out of range.
        /// </summary>
        public const ushort SensorMinValue = 0;
    }
}
