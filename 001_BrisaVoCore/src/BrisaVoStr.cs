namespace BrisaVo.Core
{
    /// <summary>
    /// Encoded resource strings; not decoded, each name gives a stable token.
    /// </summary>
    internal static class BrisaVoStr
    {
        public static readonly string C128 = "C128";
    }
}
