using System.Collections.Generic;

namespace BrisaVo.SDK.Devices.DataPcb
{
    /// <summary>
    /// Memory constants that override what a board reports, by serial number. No board is
    /// listed.
    /// </summary>
    internal static class MemoryCache
    {
        private static readonly Dictionary<string, Memory> Entries = new Dictionary<string, Memory>();

        public static Dictionary<string, Memory> GetEntries()
        {
            return Entries;
        }
    }
}
