/*
 * Process-wide SDK settings: the version string is read once from the executing assembly's file
 * version resource, and a single shared UdpSettings instance is exposed, so changes made through
 * it are seen by every caller.
 */
using System.Diagnostics;
using System.Reflection;

namespace BrisaVo.SDK.Configs
{
    public static class SdkConfig
    {
        private static readonly string version = ExtractVersion();

        private static readonly UdpSettings udp = new UdpSettings();

        public static string Version
        {
            get { return version; }
        }

        public static UdpSettings Udp => udp;

        private static string ExtractVersion()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var info = FileVersionInfo.GetVersionInfo(assembly.Location);
            var version = info.FileVersion;
            return version;
        }
    }
}
