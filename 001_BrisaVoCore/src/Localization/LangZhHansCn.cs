namespace BrisaVo.Core.Localization
{
    /// <summary>
    /// Texts of the forms (Lang.zh_Hans_CN.LangForm).
    /// </summary>
    public class LangZhHansCn
    {
        public readonly LangForm LangForm = new LangForm();
    }
}
