namespace BrisaVo.SDK.Calibration
{
    /// <summary>
    /// The line-adjustment CSV format strings are not shipped with the source; each id gives a
    /// stable token of its own.
    /// </summary>
    internal static class CsvsFormatNonLocalizable
    {
        public static string GetString(int id)
        {
            return "F" + id;
        }
    }
}
