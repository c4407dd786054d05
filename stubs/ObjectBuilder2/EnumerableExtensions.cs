// Stand-in for Microsoft.Practices.ObjectBuilder2's EnumerableExtensions (not the real library):
// the ForEach extension that UpdateUiWithPropsMiddleware calls on an IList.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.ObjectBuilder2
{
    public static class EnumerableExtensions
    {
        /// <summary>Calls action on each item in order; an exception stops the rest.</summary>
        public static void ForEach<TItem>(this IEnumerable<TItem> sequence, Action<TItem> action)
        {
            foreach (var item in sequence)
            {
                action(item);
            }
        }
    }
}
