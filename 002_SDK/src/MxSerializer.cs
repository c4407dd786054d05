/*
 * Serializes objects that implement IMxSerializable as a type GUID followed by named fields, and
 * reads them back. On writing, the type's GUID is looked up and an empty one is rejected. The
 * object's version goes in first under "#header#", then each field is written by a serializer
 * chosen for its value, and the two bytes 1 and 0 follow. On reading, ReadTypeId looks up the type
 * for the GUID, and ReadObject collects named values until it meets SerializedType.EndObject
 * before building the instance from them.
 */
using System;
using BrisaVo.SDK.Serialization;

internal sealed class MxSerializer : SerializerBase
{
    internal MxSerializer(System.IO.Stream stream, SerializedType serializedType)
        : base(stream, serializedType)
    {
    }

    protected override void WriteTypeId(object value)
    {
        var type = value.GetType();
        var guid = SerializationTypes.GetSerializationGuid(type);
        if (Guid.Empty.Equals(guid))
            throw new NotSupportedException("Your clr type contain a version / key that is not serializable!");
        aal(guid);
    }
    protected override void WriteObject(object value)
    {
        if (value is IMxSerializable mxSerializable)
        {
            WriteSerializable(mxSerializable);
            return;
        }

        throw new ArgumentException("You can only serialize objects that implement " + nameof(IMxSerializable));
    }

    private void WriteSerializable(IMxSerializable serializable)
    {
        var info = new MxSerializationInfo();

        info.AddValue("#header#", SerializationTypes.GetSerializationVersion(serializable.GetType()));
        serializable.GetObjectData(info);

        var enumerator = info.asr();
        while (enumerator.axr())
        {
            var pair = enumerator.ast();
            var writer = SerializerFactory.CreateSerializerForValue(pair.Value, aak);
            writer.__n27e80f061861389f1a27b8ce(pair.Value, pair.Key);
        }

        aak.WriteByte((byte)1);
        aak.WriteByte((byte)0);
    }

    protected override void ReadTypeId()
    {
        var id = aal();
        kh = SerializationTypes.FindTypeByGuid(id);
    }

    protected override object ReadObject()
    {
        var info = new MxSerializationInfo();
        SerializedType st;
        string name;
        while ((st = aal(out name)) != SerializedType.EndObject)
        {
            var reader = SerializerFactory.CreateSerializer(st, aak);
            info.AddValue(name, reader.__n27e80f061861389f1a27b8ce());
        }

        // When no type was found, the values are still read from the stream, but null is returned.
        var result = kh == null ? null : SerializationTypes.CreateInstance(kh, info);
        return result;
    }
}
