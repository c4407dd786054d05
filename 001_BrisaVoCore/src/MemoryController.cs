/*
 * Keeps the managed heap under a fixed size. When the heap grows too large it forces a full
 * garbage collection, and it throws if the heap is still over the limit afterwards.
 */
using System;
using BrisaVo.SDK.Exceptions;

namespace BrisaVo.Core
{
    public class MemoryController
    {
        public static void CheckMemoryLimit()
        {
            long currentSize = GC.GetTotalMemory(false);
            const long limit = 1000000000;
            if (currentSize >= limit)
            {
                // The collection only runs once the cheap estimate reaches the limit. The second
                // reading waits for collection to finish, so the throw reflects memory that really
                // remains.
                GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
                long forcedSize = GC.GetTotalMemory(true);
                if (forcedSize > limit)
                {
                    const string message = "Превышен допустимый объем выделяемой памяти. До принудительной сборки мусора {0} байт, после {1} байт";
                    throw new OutOfMemoryEldedexException(String.Format(message, currentSize, forcedSize));
                }
            }
        }
    }
}
