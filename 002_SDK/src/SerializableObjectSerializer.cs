/*
 * Writes and reads IMxSerializable objects as a sequence of named, tagged values. Writing records
 * the type ids, then an "ObjectType" entry and the object's own pairs from GetObjectData, each
 * through a serializer chosen for its value, and finally two terminating bytes. Reading mirrors
 * this: ReadFields resolves objectType, then ReadObject gathers values until EndObject and builds
 * the instance from them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using BrisaVo.SDK;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Serialization;
using Newtonsoft.Json;

internal sealed class SerializableObjectSerializer : SerializerBase
{
    internal SerializableObjectSerializer(Stream a, SerializedType b) : base(a, b)
    {
    }

    protected override void WriteTypeInfo(object a)
    {
        this.WriteTypeIds(a.GetType());
    }

    protected override void WriteObject(object a)
    {
        bool flag = a is IMxSerializable;
        if (flag)
        {
            this.WriteSerializable(a as IMxSerializable);
        }
        else
        {
            throw new ArgumentException("Parameter object must derive from IMxSerializable");
        }
    }

    private void WriteSerializable(IMxSerializable a)
    {
        MxSerializationInfo mxSerializationInfo = new MxSerializationInfo();
        // The version entry is added before GetObjectData, so it is written first and is known to
        // the reader if a later property fails.
        mxSerializationInfo.AddValue("ObjectType", SerializationTypes.GetSerializationVersion(a.GetType()));
        a.GetObjectData(mxSerializationInfo);
        MxSerializationInfo.Enumerator enumerator = mxSerializationInfo.GetEnumerator();
        while (enumerator.MoveNext())
        {
            KeyValuePair<string, object> keyValuePair = enumerator.GetCurrent();
            // Each writer is chosen from the runtime value and is given the key as the stored
            // name.
            ValueWriter valueWriter = SerializerFactory.CreateSerializerForValue(keyValuePair.Value, base.Stream);
            ValueWriter valueWriter2 = valueWriter;
            keyValuePair = enumerator.GetCurrent();
            object value = keyValuePair.Value;
            keyValuePair = enumerator.GetCurrent();
            valueWriter2.Serialize(value, keyValuePair.Key);
        }
        base.Stream.WriteByte(1);
        base.Stream.WriteByte(0);
    }

    protected override void ReadFields()
    {
        this.objectType = base.ReadType();
    }

    protected override object ReadObject()
    {
        MxSerializationInfo mxSerializationInfo = new MxSerializationInfo();
        string text;
        SerializedType serializedType = this.ReadSerializedType(out text);
        // Holds the object's version for error messages and stays "NOT FOUND" until an ObjectType
        // entry is read.
        string text2 = "NOT FOUND";
        try
        {
            while (serializedType != SerializedType.EndObject)
            {
                ValueWriter valueWriter = SerializerFactory.CreateSerializer(serializedType, base.Stream);
                object obj = valueWriter.Deserialize();
                bool flag = text == "ObjectType";
                if (flag)
                {
                    text2 = ((obj != null) ? obj.ToString() : null);
                }
                mxSerializationInfo.AddValue(text, obj);
                // The next tag and name are read before the loop test, so text names the property
                // in progress when a failure occurs.
                serializedType = this.ReadSerializedType(out text);
            }
        }
        catch (Exception innerException)
        {
            // Failures while reading properties, including those from nested serializers, are
            // wrapped as E4001 file-corrupted, naming the version, type and last property.
            throw new EldedexException(ErrorCode.E4001_FILE_IS_CORRUPTED, "Error occurred while trying to read Type '" + text2 + "' from MDF file. Last known Property was Type: '" + this.objectType?.Name + "', Property '" + text, innerException);
        }
        // Properties are consumed even when objectType is null, leaving the stream past this
        // object before null is returned.
        object result = (this.objectType == null) ? null : SerializationTypes.CreateInstance(this.objectType, mxSerializationInfo);
        return result;
    }
}
