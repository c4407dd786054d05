/*
 * Serializes IMxSerializable objects in the same entry layout as SerializableClassPacker, but
 * marks the type with a hierarchy of GUIDs instead of one. It also adds context to read failures.
 * Writing emits the GUID hierarchy, the version entry, the object's own entries and an end marker.
 * Reading resolves mObjType from the hierarchy, collects entries into MxSerializationInfo until
 * EndObject, and then builds the object.
 */
using BrisaVo.SDK.Exceptions;
using System;
using System.IO;

namespace BrisaVo.SDK.Serialization.Packer.Binary
{
    /// <summary>
    /// Pack serializable class in majority of case
    /// </summary>
    internal sealed class SerializableClassPacker2 : ClassDataPacker
    {
        internal SerializableClassPacker2(Stream stream, SerializedType type) : base(stream, type)
        {
        }

        protected override void WriteOptionalHeader(object obj)
        {
            WriteGuidsHierarchy(obj.GetType());
        }

        protected override void WriteContent(object obj)
        {
            if (obj is IMxSerializable)
            {
                WriteSerializable(obj as IMxSerializable);
            }
            else
            {
                throw new ArgumentException("Type must be IMxSerializable");
            }
        }

        private void WriteSerializable(IMxSerializable obj)
        {
            MxSerializationInfo info = new MxSerializationInfo();
            info.AddValue("__mxclass_version", SerializationUtils.GetSerializationVersion(obj.GetType()));

            //serialize
            obj.GetObjectData(info);

            //write serialize info
            foreach (var kp in info)
            {
                IDataPacker packer = BinaryPackerFactory.GetPacker(kp.Value, mObjectStream);
                packer.Pack(kp.Value, kp.Key);
            }

            //write end class
            mObjectStream.WriteByte((byte)SerializedType.EndObject);
            mObjectStream.WriteByte((byte)SerializedType.Null);
        }

        protected override void ReadOptionalHeader()
        {
            // If this leaves mObjType null, ReadContent still reads every entry and then returns
            // null.
            mObjType = ReadTypeFromGuidsHierarchy();
        }

        protected override object ReadContent()
        {
            //read stream and build serializationinfo
            SerializedType type;

            MxSerializationInfo info = new MxSerializationInfo();
            string name;

            // The first header is read outside the try, so a failure there is not wrapped. Later
            // headers are read inside the loop, so their errors carry context.
            type = ReadHeader(out name);

            // Holds the version text for the error message. It stays "unknown" until the version
            // entry is read, and becomes null if that entry's value is null.
            string vet = "unknown";

            try
            {
                //Read objects
                while (type != SerializedType.EndObject)
                {
                    IDataPacker packer = BinaryPackerFactory.GetPacker(type, mObjectStream);

                    object value = packer.UnPack();

                    // Only the version entry updates vet; every entry, the version included, still
                    // goes into info.
                    if (name == "__mxclass_version")
                    {
                        vet = value != null ? value.ToString() : null;
                    }

                    info.AddValue(name, value);

                    type = ReadHeader(out name);
                }
            }
            catch (Exception ex)
            {
                // The message carries the version seen so far, the class name (empty when mObjType
                // is null) and the current value of name.
                throw new EldedexException($"Error read version {vet} of class {mObjType?.Name}, on name {name}", ex);
            }

            // A null mObjType skips construction, but by now the entries have been read, so the
            // stream stays aligned for the next value.
            object obj = (mObjType == null) ? null : SerializationUtils.CreateObject(mObjType, info);

            return obj;
        }
    }
}
