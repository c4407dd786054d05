// Stand-in for Managed DirectX's Direct3D VertexBuffer and IndexBuffer (not the real library):
// each holds, in memory, the elements it is given; Lock hands out a copy that Unlock writes back.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.DirectX.Direct3D
{
    public class VertexBuffer : IDisposable
    {
        internal readonly HeldArray Data;

        /// <summary>
        /// The usage, vertexFormat and pool arguments are ignored in this stub, so the elements
        /// always sit in managed memory. Direct3D instead uses the pool and usage to decide where
        /// the buffer lives and how it may be accessed.
        /// </summary>
        public VertexBuffer(Type typeVertexType, int numVerts, Device device, Usage usage, VertexFormats vertexFormat, Pool pool)
        {
            Data = new HeldArray(typeVertexType, numVerts, device);
        }

        public int SizeInBytes => Data.SizeInBytes;

        public void SetData(object data, int lockAtOffset, LockFlags flags) => Data.Set((Array) data, lockAtOffset);

        public Array Lock(int offsetToLock, LockFlags flags) => Data.Lock(offsetToLock);

        public void Unlock() => Data.Unlock();

        public void Dispose() => Data.Dispose();
    }

    public class IndexBuffer : IDisposable
    {
        internal readonly HeldArray Data;

        /// <summary>
        /// As with VertexBuffer, usage and pool are ignored here, where Direct3D would use them to
        /// place the buffer.
        /// </summary>
        public IndexBuffer(Type typeIndexType, int numberIndices, Device device, Usage usage, Pool pool)
        {
            Data = new HeldArray(typeIndexType, numberIndices, device);
        }

        public void SetData(object data, int lockAtOffset, LockFlags flags) => Data.Set((Array) data, lockAtOffset);

        public void Dispose() => Data.Dispose();
    }

    /// <summary>The elements of one buffer; offsets are in bytes, as the callers pass them.</summary>
    internal sealed class HeldArray
    {
        private readonly Type _type;
        private readonly int _stride;
        private Array _items;
        private Array _locked;
        private int _lockedAt;

        public HeldArray(Type type, int count, Device device)
        {
            if (device == null)
            {
                throw new InvalidCallException("A buffer needs a device.");
            }

            device.ThrowIfDisposed();
            _type = type;
            _stride = Marshal.SizeOf(type);
            _items = Array.CreateInstance(type, count);
        }

        public int Length => Items.Length;

        public int SizeInBytes => Length * _stride;

        public Array Items => _items ?? throw new ObjectDisposedException(_type.Name + " buffer");

        public void Set(Array data, int offsetInBytes)
        {
            var start = ToIndex(offsetInBytes);
            if (data.GetType().GetElementType() != _type || start + data.Length > Length)
            {
                throw new InvalidCallException("The data does not fit the buffer.");
            }

            Array.Copy(data, 0, Items, start, data.Length);
        }

        public Array Lock(int offsetInBytes)
        {
            if (_locked != null)
            {
                throw new InvalidCallException("The buffer is already locked.");
            }

            _lockedAt = ToIndex(offsetInBytes);
            _locked = Array.CreateInstance(_type, Length - _lockedAt);
            Array.Copy(Items, _lockedAt, _locked, 0, _locked.Length);
            return _locked;
        }

        public void Unlock()
        {
            if (_locked == null)
            {
                throw new InvalidCallException("The buffer is not locked.");
            }

            Array.Copy(_locked, 0, Items, _lockedAt, _locked.Length);
            _locked = null;
        }

        public void Dispose()
        {
            _items = null;
            _locked = null;
        }

        private int ToIndex(int offsetInBytes)
        {
            if (offsetInBytes < 0 || offsetInBytes % _stride != 0 || offsetInBytes / _stride > Length)
            {
                throw new InvalidCallException("The offset is outside the buffer.");
            }

            return offsetInBytes / _stride;
        }
    }
}
