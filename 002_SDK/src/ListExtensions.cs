/*
 * Small list and array helpers; IsNullOrEmpty and HasItems give opposite answers for every list,
 * null included.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal static class ListExtensions
{
    public static void ForEachItem<T>(this IList<T> list, Action<T> action)
    {
        foreach (T item in list)
        {

            action(item);
        }
    }

    public static bool IsNullOrEmpty<T>(this IList<T> list)
    {

        bool result = (list == null || !list.Any());
        return result;
    }

    public static bool HasItems<T>(this IList<T> list)
    {

        bool result = (list != null && list.Any());
        return result;
    }

    /// <summary>
    /// Scans from the start, so the first match wins among duplicates; no match or an empty array
    /// gives -1.
    /// </summary>
    public static int FindIndex<T>(this T[] array, Predicate<T> match)
    {

        int index = 0;
        foreach (T item in array)
        {
            bool found = match(item);
            if (found)
            {
                return index;
            }

            index++;
        }

        return -1;
    }
}
