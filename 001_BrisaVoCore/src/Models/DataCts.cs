namespace BrisaVo.Core.Models
{
    /// <summary>
    /// Values session data holds when it has nothing else.
    /// </summary>
    internal static class DataCts
    {
        /// <summary>
        /// Stands for a name, serial number or firmware version that is not known.
        /// </summary>
        public static readonly string Empty = string.Empty;
    }
}
