namespace BrisaVo.SDK.Configs
{
    using System;
    using System.Diagnostics;
    using System.Reflection;

    /// <summary>
    /// Provides an application settings passed from outer side
    /// </summary>
    internal class AppConfig
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly bool _devMode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly bool _dbMode;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string _brandName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string _buildVersion;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string _revisionVersion;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int _timeForCollectingActionsInMs = 50;

        public AppConfig(bool devMode,
            bool dbMode,
            string brandName)
        {
            _devMode = devMode;
            _dbMode = dbMode;
            _brandName = brandName;
            _buildVersion = GetBuildVersion();
            // This must run after _buildVersion is set, because BuildVersion reads that field.
            _revisionVersion = GetRevisiionVersion(BuildVersion);
        }

        /// <summary>
        /// Represents current mode is dev or prod.
        /// false - prod, true - dev
        /// </summary>
        public bool DevMode => _devMode;

        /// <summary>
        /// Represents current mode is db or csv.
        /// false - csv, true - db
        /// </summary>
        public bool DbMode => _dbMode;

        /// <summary>
        /// Brand name of application
        /// </summary>
        public string BrandName => _brandName;

        /// <summary>
        /// Path to user manual that is in csv format
        /// Should be in application folder
        /// </summary>
        public string UserManualPath => Config.Folder.App + @"\EldedexSensorsUserManual.csv";

        /// <summary>
        /// Time used for collecting actions
        /// </summary>
        public int TimeForCollectingActionsInMs => _timeForCollectingActionsInMs;

        public string BuildVersion => _buildVersion;

        public string RevisionVersion => _revisionVersion;

        private string GetBuildVersion()
        {
            // When there is no location, "1.0.0" is used. Otherwise the file version is used,
            // which can be null if the file carries no version resource.
            var oRet = string.Empty;
            var appAssembly = Assembly.GetExecutingAssembly();
            if (appAssembly.Location == null)
            {
                oRet = "1.0.0";
            }
            else
            {
                var vInfo = FileVersionInfo.GetVersionInfo(appAssembly.Location);
                oRet = vInfo.FileVersion;
            }

            return oRet;
        }

        private string GetRevisiionVersion(string buildVersion)
        {
            var lastDotIndex = buildVersion.LastIndexOf('.');
            string revisionVersion;
            if (lastDotIndex < 0)
            {
                revisionVersion = buildVersion;
            }
            else
            {
                revisionVersion = buildVersion.Substring(0, lastDotIndex);
            }

            return revisionVersion;
        }
    }
}
