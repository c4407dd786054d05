namespace BrisaVo.SDK.Serialization
{
    /// <summary>
    /// The one-byte type code written before each value. Null and EndObject are fixed by the
    /// code; the numbers of the other values are assumed.
    /// </summary>
    public enum SerializedType : byte
    {
        Null = 0,
        EndObject = 1,
        Object,
        SerializableGuidObject,
        SerializableGuidObject2,
        Boolean,
        Char,
        DateTime,
        TimeSpan,
        Decimal,
        Double,
        Single,
        Int8,
        UInt8,
        Int16,
        UInt16,
        Int32,
        UInt32,
        Int64,
        UInt64,
        String,
        Enum,
        Array
    }
}
