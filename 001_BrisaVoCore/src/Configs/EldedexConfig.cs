namespace BrisaVo.Core.Configs
{
    using SDK.Configs;

    /// <summary>
    /// Configuration of the Core: the SDK's application and folder configuration, and the chart
    /// configuration the Core adds.
    /// </summary>
    internal static class EldedexConfig
    {
        private static readonly ChartConfig _chart = new ChartConfig();

        public static AppConfig App => Config.App;

        public static FolderConfig Folder => Config.Folder;

        public static ChartConfig Chart => _chart;
    }
}
