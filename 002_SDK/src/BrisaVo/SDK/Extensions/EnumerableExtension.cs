using System.Collections.Generic;
using System.Linq;

namespace BrisaVo.SDK.Extensions
{
    /// <summary>
    /// Emptiness tests for strings and collections; null counts as empty.
    /// </summary>
    public static class EnumerableExtension
    {
        public static bool IsEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }

        public static bool IsNotEmpty<T>(this IEnumerable<T> source)
        {
            return !source.IsEmpty();
        }
    }
}
