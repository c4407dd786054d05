/*
 * Picks the packer for a SerializedType, with overloads that first get the type ID from a Type or
 * an object through SerializationUtils. Null maps to the base ADataPacker, which stores a header
 * only; the named kinds map to their own packers; Enum is refused with NotSupportedException; and
 * any other ID is treated as a primitive. ArrayDataPacker and BinarySerializer use it both to
 * write nested values and to choose a reader after ReadHeader.
 */
namespace BrisaVo.SDK.Serialization
{
    using BrisaVo.SDK.Serialization.Packer.Binary;
    using System;
    using System.IO;

    class BinaryPackerFactory
    {
        internal static IDataPacker GetPacker(SerializedType objectType, Stream objectStream)
        {
            switch (objectType)
            {
                case SerializedType.Null:
                    {
                        return new ADataPacker(objectStream);
                    }
                case SerializedType.String:
                    {
                        return new StringPacker(objectStream);
                    }
                case SerializedType.Array:
                    {
                        return new ArrayDataPacker(objectStream);
                    }
                case SerializedType.Object:
                    {
                        // The object-style packers are given the type ID they were chosen for.
                        return new ClassDataPacker(objectStream, objectType);
                    }
                case SerializedType.SerializableGuidObject:
                    {
                        return new SerializableClassPacker(objectStream, objectType);
                    }
                case SerializedType.SerializableGuidObject2:
                    {
                        return new SerializableClassPacker2(objectStream, objectType);
                    }
                case SerializedType.Enum:
                    {
                        throw new NotSupportedException("Enum Serialization is not supported.");
                    }
                // Every ID not listed above, including any added to SerializedType later, reaches
                // the primitive packer.
                default:
                    {
                        return new PrmitiveTypePacker(objectStream, objectType);
                    }
            }
        }

        internal static IDataPacker GetPacker(Type objectType, Stream objectStream)
        {
            var packer = GetPacker(SerializationUtils.GetTypeID(objectType), objectStream);
            return packer;
        }

        internal static IDataPacker GetPacker(object obj, Stream objectStream)
        {
            var packer = GetPacker(SerializationUtils.GetTypeID(obj), objectStream);
            return packer;
        }
    }
}
