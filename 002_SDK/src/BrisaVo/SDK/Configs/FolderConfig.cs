/*
 * Resolves and caches the folders the SDK works with: the system temp folder, an application data
 * folder, a local devices folder and an optional remote devices folder. Each property computes its
 * path on first read and keeps it. Devices falls back to a subfolder of App when the app config
 * has no value. Devices and App always end with a backslash.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows.Forms;

namespace BrisaVo.SDK.Configs
{
    /// <summary>
    /// Keeps some folders
    /// </summary>
    internal class FolderConfig
    {
        private string _temp;

        private string _devices;

        private string _RemoteDevices;

        private string _Root = null;

        public FolderConfig()
        {

        }

        /// <summary>
        /// OS user/admin/script accessible temp folder
        /// </summary>
        public string Temp
        {
            get
            {
                if (_temp == null)
                {
                    _temp = Path.GetTempPath();
                }
                return _temp;
            }
        }


        /// <summary>
        /// Devices folder taken from app config or located in application folder
        /// </summary>
        public string Devices
        {
            get
            {
                if (_devices == null)
                {
                    _devices = new AppConfigFileReader().Get("LocalDataFolder");
                    // Get returns null for a missing or blank LocalDataFolder, and that null
                    // triggers the fallback to a Devices subfolder under App.
                    _devices = _devices ?? this.App + "\\Devices\\";
                    if (!_devices.EndsWith("\\"))
                    {
                        _devices += "\\";
                    }
                }
                return _devices;
            }
        }

        public string RemoteDevices
        {
            get
            {
                if (_RemoteDevices == null)
                {
                    // A null result leaves the field null, so while the key is absent each read
                    // opens the config reader again. The value may stay null, and it gets no
                    // trailing backslash.
                    _RemoteDevices = new AppConfigFileReader().Get("RemoteDataFolder");
                }
                return _RemoteDevices;
            }
        }

        /// <summary>
        /// Applicaton folder where we store user settings, capibration and devices folder
        /// </summary>
        public string App
        {
            get
            {
                if (_Root == null)
                {
                    var commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    // Candidates are tried in this order: the application's company with the
                    // application's product, then with the fixed product name, then the fixed
                    // company with each product. The first folder that exists under
                    // CommonApplicationData wins.
                    var companies = new[] { Application.CompanyName, "Sample Instruments Ltd" };
                    var products = new[] { Application.ProductName, "BrisaVo Datamon-4" };
                    foreach (var conpany in companies)
                    {
                        foreach (var product in products)
                        {
                            var path = string.Format(@"{0}\{1}\{2}\", commonAppData, conpany, product);
                            if (Directory.Exists(path))
                            {
                                _Root = path;
                                break;
                            }
                        }
                        // The inner break only leaves the product loop, so this check is what
                        // stops the company loop as well.
                        if (_Root != null)
                            break;
                    }
                    // If no candidate exists, the executable's startup folder is used.
                    _Root = _Root ?? Application.StartupPath;

                    if (!_Root.EndsWith("\\"))
                    {
                        _Root += "\\";
                    }
                }
                return _Root;
            }
        }
    }
}
