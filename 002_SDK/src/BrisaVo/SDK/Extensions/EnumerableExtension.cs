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

        /// <summary>
        /// Appends the items to the list and returns the same list.
        /// </summary>
        public static IList<T> AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                list.Add(item);
            }

            return list;
        }

        /// <summary>
        /// Runs the action on each item in order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, System.Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }
        }

        public static bool HasAny<T>(this IEnumerable<T> source)
        {
            return source.IsNotEmpty();
        }

        /// <summary>
        /// The first item, or the given value (default: the type's default) for an empty or null
        /// sequence.
        /// </summary>
        public static T FirstOr<T>(this IEnumerable<T> source, T defaultValue = default(T))
        {
            return source.IsEmpty() ? defaultValue : source.First();
        }
    }
}
