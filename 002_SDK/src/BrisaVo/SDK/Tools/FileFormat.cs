/*
 * Holds file extension names without their dot, with checks that compare a path's extension
 * against one of them.
 */
using System;
using System.IO;

namespace BrisaVo.SDK.Tools
{
    /// <summary>
    /// The file extensions of drivers, sessions, calibrations and tables.
    /// </summary>
    public static class FileFormat
    {
        public const string Mxd = "mxd";
        public const string Mxs = "mxs";
        public const string Mxc = "mxc";
        public const string Spd = "spd";
        public const string Csv = "csv";

        public static bool IsCsv(string path) => Is(path, Csv);

        public static bool IsMxs(string path) => Is(path, Mxs);

        public static bool IsMxc(string path) => Is(path, Mxc);

        /// <summary>
        /// Path.GetExtension keeps the leading dot, so "." is prepended before comparing. Case is
        /// ignored, so "scan.CSV" counts as csv. A path with no extension matches no format.
        /// </summary>
        private static bool Is(string path, string format)
        {
            return string.Equals(Path.GetExtension(path), "." + format, StringComparison.OrdinalIgnoreCase);
        }
    }
}
