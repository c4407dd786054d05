namespace BrisaVo.SDK.Configs
{
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// Configuration of application log service
    /// </summary>
    internal class LogConfig
    {
        private string _logFilePath;

        public LogConfig()
        {
        }

        /// <summary>
        /// Path to file to save logs
        /// </summary>
        public string FilePath
        {
            get
            {
                // Built lazily, so Folder.App is resolved on first use, not at Config
                // construction.
                return _logFilePath ?? (_logFilePath = InitializeLogFilePath());
            }
        }

        private string InitializeLogFilePath()
        {
            var fileName = Application.ProductName + ".log";
            var path = Path.Combine(Config.Folder.App, fileName);
            return path;
        }
    }
}
