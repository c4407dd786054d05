namespace BrisaVo.Core.Localization
{
    /// <summary>
    /// Texts of warnings (Lang.Warning).
    /// </summary>
    public class LangWarning
    {
        public string Warning => "Warning";
    }
}
