/*
 * Writes and reads arrays of any rank on a stream. WriteFields emits the rank, each dimension
 * length, a type tag and the element type's identity, and WriteObject then writes the body. The
 * body is either one raw byte block for primitive elements or element by element through per-value
 * serializers. On reading, ReadFields must run first: it stores dimensions and elementType in
 * fields that ReadObject then uses to allocate and fill the array. ReadObject returns null when no
 * element type was resolved.
 */
using System;
using System.IO;
using System.Reflection;
using BrisaVo.SDK.Serialization;

internal sealed class ArraySerializer : StreamSerializer
{
    /// <summary>
    /// Set by ReadFields and consumed by ReadObject; null means no element type was resolved.
    /// </summary>
    private Type elementType;

    private int[] dimensions;

    internal ArraySerializer(Stream a) : base(a)
    {
    }

    protected override void WriteObject(object a)
    {
        this.WritePayload(a as Array);
    }

    protected void WritePayload(Array a)
    {
        // Only primitive element types take the block-copy path; structs, strings and objects go
        // element by element.
        bool isPrimitive = a.GetType().GetElementType().IsPrimitive;
        if (isPrimitive)
        {
            this.WritePrimitiveArray(a);
        }
        else
        {
            this.WriteElements(a);
        }
    }

    protected override void WriteFields(object a)
    {
        bool flag = a.GetType().IsSubclassOf(typeof(Array));
        if (flag)
        {
            Array array = (Array)a;
            base.WriteInt32(array.Rank);
            for (int i = 0; i < array.Rank; i++)
            {
                base.WriteInt32(array.GetLength(i));
            }
            Type type = array.GetType().GetElementType();
            // For a non-empty one-dimensional array of a value type, the runtime type of the first
            // element replaces the declared element type.
            bool flag2 = array.Length > 0 && array.Rank < 2 && type.IsValueType;
            if (flag2)
            {
                type = array.GetValue(0).GetType();
            }
            // The returned tag decides what identity follows: type ids for
            // SerializableGuidObject2, the full name and assembly simple name for Object or Array,
            // and nothing more for other tags.
            SerializedType serializedType = base.WriteSerializedType(type);
            bool flag3 = serializedType == SerializedType.SerializableGuidObject2;
            if (flag3)
            {
                this.WriteTypeIds(type);
            }
            else
            {
                bool flag4 = serializedType == SerializedType.Object || serializedType == SerializedType.Array;
                if (flag4)
                {
                    this.WriteString(type.FullName);
                    this.WriteString(new AssemblyName(type.Assembly.FullName).Name);
                }
            }
        }
        else
        {
            throw new ArgumentException("Got unexpected object. Was expecting an Array");
        }
    }

    protected override object ReadObject()
    {
        bool flag = this.elementType == null;
        object result;
        if (flag)
        {
            result = null;
        }
        else
        {
            Array array = Array.CreateInstance(this.elementType, this.dimensions);
            bool isPrimitive = this.elementType.IsPrimitive;
            if (isPrimitive)
            {
                this.ReadPrimitiveArray(array);
            }
            else
            {
                this.ReadElements(array, this.dimensions);
            }
            result = array;
        }
        return result;
    }

    protected override void ReadFields()
    {
        // The rank and then one length per dimension are read as unsigned values and cast to int.
        int num = (int)base.ReadUInt32();
        int[] array = new int[num];
        for (int i = 0; i < num; i++)
        {
            array[i] = (int)base.ReadUInt32();
        }
        // Each tag resolves the element type differently: by Guid, by stored type, by name and
        // assembly, or else as a built-in system type.
        SerializedType serializedType = base.ReadSerializedTypeTag();
        bool flag = serializedType == SerializedType.SerializableGuidObject;
        if (flag)
        {
            Guid guid = this.ReadGuid();
            this.elementType = SerializationTypes.FindTypeByGuid(guid);
        }
        else
        {
            bool flag2 = serializedType == SerializedType.SerializableGuidObject2;
            if (flag2)
            {
                this.elementType = base.ReadType();
            }
            else
            {
                bool flag3 = serializedType == SerializedType.Object || serializedType == SerializedType.Array;
                if (flag3)
                {
                    string a = base.ReadString();
                    string b = base.ReadString();
                    this.elementType = SerializationTypes.FindTypeInAssembly(a, b);
                }
                else
                {
                    this.elementType = SerializationTypes.ToSystemType(serializedType);
                }
            }
        }
        this.dimensions = array;
    }

    private void WritePrimitiveArray(Array a)
    {
        // Buffer.ByteLength gives the total size in bytes. For example, an int[3,4] is 48 bytes,
        // copied as one block whatever the rank.
        byte[] array = new byte[Buffer.ByteLength(a)];
        Buffer.BlockCopy(a, 0, array, 0, array.Length);
        this.WriteBytes(array);
    }

    private void WriteElements(Array a)
    {
        foreach (object obj in a)
        {
            ValueWriter valueWriter = SerializerFactory.CreateSerializerForValue(obj, base.Stream);
            valueWriter.Serialize(obj);
        }
    }

    private void ReadPrimitiveArray(Array a)
    {
        // Reads exactly the byte count the freshly allocated array needs, so the dimensions must
        // already be restored.
        byte[] array = base.ReadBytes(Buffer.ByteLength(a));
        Buffer.BlockCopy(array, 0, a, 0, array.Length);
    }

    private void ReadElements(Array a, int[] b)
    {
        int[] array = new int[a.Rank];
        int index = 0;
        // The foreach only sets how many elements are read; the values come from the stream. A tag
        // not greater than Null leaves that slot null.
        foreach (object obj in a)
        {
            object arrayElement = null;
            string text;
            SerializedType serializedType = this.ReadSerializedType(out text);
            bool flag = serializedType > SerializedType.Null;
            if (flag)
            {
                ValueWriter valueWriter = SerializerFactory.CreateSerializer(serializedType, base.Stream);
                arrayElement = valueWriter.Deserialize();
            }
            a.SetValue(arrayElement, array);
            // The index is pre-incremented, so the position for the next element is computed right
            // after the current one is stored.
            this.ComputeIndices(array, b, ++index);
        }
    }

    /// <summary>
    /// Turns a flat position into per-dimension indices, with the last dimension changing fastest.
    /// For dimensions {2,3} and e = 4: 4 % 3 gives 1 and e becomes 1, then 1 % 2 gives 1, so {1,1}.
    /// After the last element the indices wrap to {0,0}, which is not used.
    /// </summary>
    private void ComputeIndices(int[] a, int[] b, int e)
    {
        for (int i = a.Length - 1; i > -1; i--)
        {
            a[i] = e % b[i];
            e /= b[i];
        }
    }
}
