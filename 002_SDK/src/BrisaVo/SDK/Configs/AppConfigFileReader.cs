/*
 * Reads and writes appSettings entries in the running executable's .config file through
 * System.Configuration. Every Get and Set goes through GetConfiguration, then GetAppSettings, then
 * the key lookup. Once the file exists, the opened Configuration is cached in the instance; until
 * then each call checks for the file again. When the file is missing, reads return the default and
 * writes do nothing.
 */
using System.Configuration;
using System.IO;
using System.Diagnostics;

namespace BrisaVo.SDK.Configs
{
    /// <summary>
    /// Helper class to get an app config
    /// </summary>
    internal class AppConfigFileReader
    {
        /// <summary>
        /// Keep configuration
        /// Note that configuration must be immutable during an application life
        /// </summary>
        private Configuration _configuration;

        public AppConfigFileReader()
        {
        }

        public string Get(string key)
        {
            // A missing, empty or whitespace-only value comes back as null.
            string oRet = Get(key, null);
            return oRet;
        }

        public string Get(string key, string defaultValue)
        {
            string val = GetValue(key);

            // Blank values count as missing, so a key set to spaces yields defaultValue.
            var oRet = string.IsNullOrWhiteSpace(val)
                                      ? defaultValue
                                      : val;
            return oRet;
        }

        public void Set(string key, string value)
        {
            KeyValueConfigurationCollection oAppSettings = GetAppSettings();
            if (oAppSettings != null)
            {
                // The indexer returns null for a missing key, which leads to Add; an existing
                // entry is overwritten in place.
                if (oAppSettings[key] == null)
                {
                    oAppSettings.Add(key, value);
                }
                else
                {
                    oAppSettings[key].Value = value;
                }

                // Each Set writes the file at once, so several Sets save the file several times.
                _configuration.Save();
            }
        }

        public bool GetBool(string key)
        {
            // A missing key reads as "False". Text that bool.TryParse rejects, such as "yes" or
            // "1", also leaves oResult false.
            string str = Get(key, "False");
            bool.TryParse(str, out bool oResult);
            return oResult;
        }

        private string GetValue(string key)
        {
            KeyValueConfigurationCollection oAppSettings = GetAppSettings();
            KeyValueConfigurationElement oElement = oAppSettings?[key];
            string oRet = oElement?.Value;
            return oRet;
        }

        private KeyValueConfigurationCollection GetAppSettings()
        {
            Configuration oConfiguration = GetConfiguration();
            KeyValueConfigurationCollection oRet = oConfiguration?.AppSettings.Settings;
            return oRet;
        }

        private Configuration GetConfiguration()
        {
            if (_configuration == null)
            {
                // calculate mapped config to get a setting from custom config file
                string appConfigFilename = Process.GetCurrentProcess().MainModule.FileName + ".config";
                // Path.Combine returns its second argument unchanged when that argument is rooted,
                // so the base directory only matters if the module file name is relative.
                appConfigFilename = Path.Combine(AppDir, appConfigFilename);
                if (!File.Exists(appConfigFilename))
                {
                    // Nothing is cached on this path, so the existence check runs again on the
                    // next call.
                    return null;
                }

                var configFileMap = new ExeConfigurationFileMap
                {
                    ExeConfigFilename = appConfigFilename
                };
                _configuration = ConfigurationManager.OpenMappedExeConfiguration(configFileMap,
                    ConfigurationUserLevel.None);
            }

            Configuration oRet = _configuration;
            return oRet;
        }

        private string AppDir
        {
            get
            {
                string oRet = System.AppDomain.CurrentDomain.BaseDirectory;
                return oRet;
            }
        }
    }
}
