namespace BrisaVo.Core.Painters.Statistics
{
    /// <summary>
    /// Tells whether a sensel reading counts as a pressed cell.
    /// </summary>
    internal static class WellValue
    {
        public static bool IsAnalogWell(ushort value)
        {
            return value > 0;
        }
    }
}
