/*
 * Serializes objects that implement IMxSerializable as a single type GUID followed by named
 * entries, and rebuilds them on read. The base ClassDataPacker calls the hooks: the header hooks
 * write the GUID or read it and set mObjType. The content hooks pass each entry through a packer
 * from BinaryPackerFactory, up to an EndObject marker.
 */
using BrisaVo.SDK.Exceptions;
using System;
using System.IO;

namespace BrisaVo.SDK.Serialization.Packer.Binary
{
    /// <summary>
    /// Pack serializable class
    /// </summary>
    internal class SerializableClassPacker : ClassDataPacker
    {
        internal SerializableClassPacker(Stream stream, SerializedType type) : base(stream, type)
        {
        }

        protected override void WriteOptionalHeader(object obj)
        {
            Type type = obj.GetType();

            Guid guid = SerializationUtils.GetSerializationGuid(type);

            // Reading finds the type from this GUID alone, so an empty GUID is rejected before the
            // GUID is written.
            if (Guid.Empty.Equals(guid))
            {
                throw new NotSupportedException("Type has empty GUID : ");
            }

            WriteGuid(guid);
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
            // The version entry is added before GetObjectData runs, so it comes ahead of the
            // object's own entries in the stream. On read it reaches CreateObject in the same
            // info.
            info.AddValue("__mxclass_version", SerializationUtils.GetSerializationVersion(obj.GetType()));

            //serialize
            obj.GetObjectData(info);

            //write serialize info
            foreach (var kp in info)
            {
                // On write, the packer is chosen from the value itself and stores it under its
                // key. On read, the packer is chosen from the type tag instead.
                IDataPacker packer = BinaryPackerFactory.GetPacker(kp.Value, mObjectStream);
                packer.Pack(kp.Value, kp.Key);
            }

            //write end class
            mObjectStream.WriteByte((byte)SerializedType.EndObject);
            // EndObject is what stops the read loop in ReadContent. The Null byte follows it in
            // every object this class writes.
            mObjectStream.WriteByte((byte)SerializedType.Null);
        }

        protected override void ReadOptionalHeader()
        {
            Guid guid = ReadGuid();

            //read type
            mObjType = SerializationUtils.FindType(guid);
        }

        protected override object ReadContent()
        {
            //read stream and build serializationinfo
            SerializedType type;

            MxSerializationInfo info = new MxSerializationInfo();
            string name;

            //Read objects
            while ((type = ReadHeader(out name)) != SerializedType.EndObject)
            {
                IDataPacker packer = BinaryPackerFactory.GetPacker(type, mObjectStream);

                info.AddValue(name, packer.UnPack());
            }

            // When the GUID matched no type, every entry has still been read, so the stream stands
            // after this object and null is returned.
            object obj = (mObjType == null) ? null : SerializationUtils.CreateObject(mObjType, info);

            return obj;
        }
    }
}
