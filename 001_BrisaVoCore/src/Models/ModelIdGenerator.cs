using System;
using System.Collections.Generic;

namespace BrisaVo.Core.Models
{
    /// <summary>
    /// Hands out ids that are unique per model type within one run of the program.
    /// </summary>
    internal static class ModelIdGenerator
    {
        private static readonly Dictionary<Type, int> LastIds = new Dictionary<Type, int>();

        /// <summary>
        /// Ids of a type start at 1.
        /// </summary>
        public static int Generate<T>()
        {
            lock (LastIds)
            {
                LastIds.TryGetValue(typeof(T), out var lastId);
                LastIds[typeof(T)] = ++lastId;
                return lastId;
            }
        }
    }
}
