namespace BrisaVo.Core.Localization
{
    /// <summary>
    /// Texts of the user interface, grouped by kind. Each group is an object, so that a group may
    /// hold a text of its own name (Lang.Error.Error, Lang.Warning.Warning).
    /// </summary>
    public static class Lang
    {
        public static readonly LangError Error = new LangError();

        public static readonly LangMessage Message = new LangMessage();

        public static readonly LangDialog Dialog = new LangDialog();

        public static readonly LangWarning Warning = new LangWarning();

        public static readonly LangZhHansCn zh_Hans_CN = new LangZhHansCn();
    }
}
