namespace BrisaVo.Core.Localization
{
    /// <summary>
    /// Texts of error messages (Lang.Error).
    /// </summary>
    public class LangError
    {
        public string Error => "Error";

        public string UnexpectedError => "An unexpected error occurred.";

        public string VideoCannotBeSaved => "The video cannot be saved.";
    }
}
