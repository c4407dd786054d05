using BrisaVo.SDK.Configs;

namespace BrisaVo.Core.Models
{
    /// <summary>
    /// The SDK a session is recorded with.
    /// </summary>
    internal static class BrisaVoSdk
    {
        /// <summary>
        /// Build version of the running program, the version recording stores keep as well.
        /// </summary>
        public static string Version => Config.App.BuildVersion;
    }
}
