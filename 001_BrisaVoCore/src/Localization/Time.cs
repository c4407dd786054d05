namespace BrisaVo.Core.Localization
{
    /// <summary>
    /// Units of time shown in axis titles.
    /// </summary>
    public static class Time
    {
        public const string Second = "s";
    }
}
