/*
 * Packs arrays of any rank. The optional header holds the rank and each dimension length as Int32
 * values, then an element-type header with GUIDs or a type and assembly name depending on the
 * element kind. The content is one raw memory copy for primitive element types; otherwise each
 * element is packed with a packer chosen for it. On reading, ReadOptionalHeader fills mArrayType
 * and mLBounds, which ReadContent then uses, so the two must run in that order as UnPack does.
 */
namespace BrisaVo.SDK.Serialization
{
    using System;
    using System.IO;
    using System.Reflection;

    class ArrayDataPacker : ADataPacker
    {
        /// <summary>
        /// Element type resolved by ReadOptionalHeader; if it stays null, ReadContent returns null.
        /// </summary>
        private Type mArrayType;

        /// <summary>
        /// Holds the dimension lengths read from the header, one per rank, used both to create the
        /// array and to turn linear positions into indices.
        /// </summary>
        private int[] mLBounds;

        internal ArrayDataPacker(Stream objectStream)
            : base(objectStream)
        {}
                
        protected override void WriteContent(object obj)
        {
            // WriteOptionalHeader runs first and throws for non-arrays, so this cast does not see
            // a non-array from Pack.
            WriteContent(obj as Array);

        }

        protected void WriteContent(Array arr)
        {
            if (arr.GetType().GetElementType().IsPrimitive)
            {
                WritePrimitiveBody(arr);
            }
            else
            {
                WriteBody(arr);
            }
        }

        protected override void WriteOptionalHeader(object obj)
        {
            if (obj.GetType().IsSubclassOf(typeof(Array)))
            {
                var array = (Array)obj;
                WriteInt32(array.Rank);
                for (int i = 0; i < array.Rank; i++)
                {
                    WriteInt32(array.GetLength(i));
                }

                var arrayType = array.GetType().GetElementType();

                var typeID = WriteHeader(arrayType);
                // GUID-hierarchy element types store their GUID list, Object and Array element
                // types store the full type name and the assembly's simple name, and all other
                // kinds store only the header.
                if (typeID == SerializedType.SerializableGuidObject2)
                {
                    WriteGuidsHierarchy(arrayType);
                }
                else if(typeID == SerializedType.Object || typeID == SerializedType.Array)
                {
                    WriteString(arrayType.FullName);
                    WriteString(new AssemblyName(arrayType.Assembly.FullName).Name);
                }
            }
            else
            {
                throw new ArgumentException("obj is not subclass of Array");
            }
        }

        protected override object ReadContent()
        {
            if (mArrayType != null)
            {
                // Array.CreateInstance with an int[] builds a zero-based array with these
                // dimension lengths.
                Array arr = Array.CreateInstance(mArrayType, mLBounds);
                if (mArrayType.IsPrimitive)
                {
                    ReadPrimitiveBody(arr);
                }
                else
                {
                    ReadBody(arr, mLBounds);
                }

                return arr;
            }

            return null;
        }

        protected override void ReadOptionalHeader()
        {
            // The writer uses Int32 and the reader UInt32; both take 4 bytes and give the same
            // value for non-negative lengths.
            var rank = (int)ReadUInt32();
            int[] dimensions = new int[rank];
            for (int i = 0; i < rank; i++)
            {
                dimensions[i] = (int)ReadUInt32();
            }

            SerializedType type = ReadHeader();
            // Besides the kinds the writer emits, the reader also accepts a single-GUID element
            // type.
            if (type == SerializedType.SerializableGuidObject)
            {
                var guid = ReadGuid();
                mArrayType = SerializationUtils.FindType(guid);
            }
            else if (type == SerializedType.SerializableGuidObject2)
            {
                mArrayType = ReadTypeFromGuidsHierarchy();
            }
            else if (type == SerializedType.Object || type == SerializedType.Array)
            {
                var typeName = ReadString();
                var assemblyName = ReadString();
                mArrayType = SerializationUtils.FindType(typeName, assemblyName);
            }
            else
            {
                mArrayType = SerializationUtils.GetType(type);
            }

            mLBounds = dimensions;
        }

        private void WritePrimitiveBody(Array arr)
        {
            // Buffer.ByteLength gives the whole array's size in bytes, e.g. an int[2,3] gives 24
            // bytes, written in memory order and host byte order.
            byte[] buf = new byte[Buffer.ByteLength(arr)];
            Buffer.BlockCopy(arr, 0, buf, 0, buf.Length);
            WriteBytes(buf);
        }

        private void WriteBody(Array arr)
        {
            // foreach walks a multi-dimensional array with the last index changing fastest, and
            // each element gets its own type byte, empty name and body.
            foreach (var elem in arr)
            {
                IDataPacker packer = BinaryPackerFactory.GetPacker(elem, mObjectStream);
                packer.Pack(elem);
            }
        }

        private void ReadPrimitiveBody(Array arr)
        {
            byte[] buf = ReadBytes(Buffer.ByteLength(arr));
            Buffer.BlockCopy(buf, 0, arr, 0, buf.Length);
        }

        private void ReadBody(Array arr, int[] bounds)
        {
            int[] indices = new int[arr.Rank];

            int i = 0;
            foreach (var elem in arr)
            {
                object obj = null;
                string name;
                SerializedType type = ReadHeader(out name);

                // A zero type byte leaves the slot null; only its header was stored.
                if (type != 0) //null
                {
                    IDataPacker packer = BinaryPackerFactory.GetPacker(type, mObjectStream);
                    obj = packer.UnPack();
                }
                arr.SetValue(obj, indices);
                // Moves to the indices of the next element in the same order that foreach used
                // when writing.
                BreakIndices(indices, bounds, ++i);
            }
        }

        private void BreakIndices(int[] indices, int[] bounds, int linearIndex)
        {

            // Splits a linear position from the last dimension back, e.g. lengths {2,3} and
            // position 4 give indices[1] = 4 % 3 = 1, then 4 / 3 = 1, so indices[0] = 1 % 2 = 1,
            // that is (1,1). After the final element the position equals the total count and wraps
            // to (0,0), which is not used.
            for (int dimension = bounds.Length - 1; dimension > -1; dimension--)
            {
                indices[dimension] = linearIndex % bounds[dimension];
                linearIndex /= bounds[dimension];
            }
        }
    }
}
