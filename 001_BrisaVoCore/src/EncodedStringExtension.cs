namespace BrisaVo.Core
{
    /// <summary>
    /// The encoded string table read through the key itself: 1192172057.fv().
    /// </summary>
    internal static class EncodedStringExtension
    {
        public static string fv(this int key)
        {
            return global::f.fv(key);
        }
    }
}
