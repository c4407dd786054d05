namespace BrisaVo.Core.Masks
{
    /// <summary>
    /// Names under which a DrawnMask stores its properties in session files. The names are
    /// assumed; they must stay the same once sessions are saved with them.
    /// </summary>
    internal static class EldeDexCxInfoSerialization
    {
        public const string DMActiveKey = "DMActive";
        public const string DMColorKey = "DMColor";
        public const string DMNameKey = "DMName";
        public const string DMShadedKey = "DMShaded";
    }
}
