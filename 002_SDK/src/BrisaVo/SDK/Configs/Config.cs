namespace BrisaVo.SDK.Configs
{
    using System.Diagnostics;

    /// <summary>
    /// Keeps configuration of application.
    /// Application config could contain different parts:
    /// </summary>
    internal static class Config
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static AppConfig _app;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly FolderConfig _folder;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly UdpSettings _udp;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly LogConfig _log;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly DeviceConfig _device;

        /// <summary>
        /// Order matters: AppConfig reads no other config, but UserManualPath and LogConfig go
        /// through Folder. Folder is created first.
        /// </summary>
        static Config()
        {
            _folder = new FolderConfig();
            _udp = new UdpSettings();
            // The default app config is prod mode, csv mode and an empty brand name until Set
            // replaces it.
            SetApp(new AppConfig(false, false, string.Empty));
            _log = new LogConfig();
            _device = new DeviceConfig();
        }

        /// <summary>
        /// Common app configuration
        /// </summary>
        public static AppConfig App => _app;

        /// <summary>
        /// Sets an application configuration
        /// </summary>
        private static void SetApp(AppConfig config)
        {
            _app = config;
        }

        /// <summary>
        /// Application configuration around folders
        /// </summary>
        public static FolderConfig Folder => _folder;

        /// <summary>
        /// Application configuration around network
        /// </summary>
        public static UdpSettings Udp => _udp;

        /// <summary>
        /// Application configuration around app log service
        /// </summary>
        public static LogConfig Log => _log;

        /// <summary>
        /// Application configuration around devices
        /// </summary>
        public static DeviceConfig Device => _device;

        /// <summary>
        /// Updates Config with new configuration
        /// </summary>
        public static void Set(AppConfig config)
        {
            SetApp(config);
        }
    }
}
