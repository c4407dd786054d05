/*
 * Base binary packer that reads and writes one value on a stream shared with nested packers. Pack
 * writes a type byte and a zero-terminated ASCII name, then calls the optional-header and content
 * hooks that subclasses override. UnPack runs only the matching read hooks, so the caller must
 * first consume the type byte and name with ReadHeader and use that type to choose the packer. The
 * base hooks write nothing and read back null, which is how a Null value is stored with its header
 * alone. Integers are stored in BitConverter's host byte order, strings as a UInt16 byte count
 * followed by the bytes, and type identities as counted lists of 16-byte GUIDs.
 */
namespace BrisaVo.SDK.Serialization
{
    using System;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Text;

    class ADataPacker : IDataPacker
    {
        /// <summary>
        /// The same stream is passed to each nested packer, which writes or reads in turn; no code
        /// in this class closes it.
        /// </summary>
        protected Stream mObjectStream;

        internal ADataPacker(Stream objectStream)
        {
            mObjectStream = objectStream;
        }

        public void Pack(object obj)
        {
            Pack(obj, string.Empty);
        }

        public void Pack(object obj, string name)
        {
            // The write order of type and name, optional header, then content must match the read
            // order of ReadHeader, ReadOptionalHeader and ReadContent.
            WriteType(name, obj);
            WriteOptionalHeader(obj);
            WriteContent(obj);
        }

        /// <summary>
        /// This method returns a deserialized object.
        /// </summary>
        /// <returns></returns>
        public object UnPack()
        {
            // The type byte and name are not read here; BinarySerializer.Deserialize and
            // ArrayDataPacker.ReadBody read them first with ReadHeader.
            ReadOptionalHeader();
            object obj = ReadContent();            

            return obj;
        }

        /// <summary>
        /// The base hooks do nothing and ReadContent returns null; subclasses override them in
        /// matching pairs.
        /// </summary>
        protected virtual void WriteContent(object obj)
        {
        }

        protected virtual void WriteOptionalHeader(object obj)
        {
        }

        protected virtual object ReadContent()
        {
            return null;
        }

        protected virtual void ReadOptionalHeader()
        {
        }

        public void WriteBytes(byte[] data)
        {
            mObjectStream.Write(data, 0, data.Length);
        }

        public byte[] ReadBytes(int count)
        {
            // Allocates exactly count bytes and fills them with a single Stream.Read call.
            byte[] data = new byte[count];
            mObjectStream.Read(data, 0, count);

            return data;
        }

        protected void WriteGuid(Guid guid)
        {
            WriteBytes(guid.ToByteArray());
        }

        /// <summary>
        /// Writes the GUID count as Int32 and then each GUID as 16 bytes; for example, two GUIDs
        /// take 4 + 32 = 36 bytes. A type with no GUIDs is rejected before anything is written.
        /// </summary>
        protected void WriteGuidsHierarchy(Type type)
        {
            var guidsHierarchy = SerializationUtils.GetGuidsHierarchy(type);
            if (guidsHierarchy.Count == 0)
            {
                throw new NotSupportedException("Can not find Guids in a class hierarchy");
            }
            WriteInt32(guidsHierarchy.Count);
            foreach (var guid in guidsHierarchy)
            {
                WriteGuid(guid);
            }
            guidsHierarchy.Clear();
        }

        protected Guid ReadGuid()
        {
            var guid = new Guid(ReadBytes(16));

            return guid;
        }

        protected Type ReadTypeFromGuidsHierarchy()
        {
            // Reads every GUID even after a match so the stream stays aligned, and returns the
            // first one that resolves to a type, or null if none does.
            Type parentTypeGuid = null;
            var guidsHierarchyCount = ReadInt32();
            for (int i = 0; i < guidsHierarchyCount; i++)
            {
                var guid = ReadGuid();
                var possiblyParentType = SerializationUtils.FindType(guid);
                if (possiblyParentType != null && parentTypeGuid == null)
                {
                    parentTypeGuid = possiblyParentType;
                }
            }

            return parentTypeGuid;
        }

        public void WriteUInt16(ushort value)
        {
            // Writes 2 bytes in BitConverter's host byte order; the read methods below expect the
            // same order.
            mObjectStream.Write(BitConverter.GetBytes(value), 0, 2);
        }

        public ushort ReadUInt16()
        {
            byte[] data = new byte[2];
            mObjectStream.Read(data, 0, data.Length);
            ushort val = BitConverter.ToUInt16(data, 0);

            return val;
        }

        public void WriteUInt32(uint value)
        {
            mObjectStream.Write(BitConverter.GetBytes(value), 0, 4);
        }

        public void WriteInt32(Int32 value)
        {
            mObjectStream.Write(BitConverter.GetBytes(value), 0, 4);
        }

        public uint ReadUInt32()
        {
            byte[] data = new byte[4];
            mObjectStream.Read(data, 0, data.Length);
            uint val = BitConverter.ToUInt32(data, 0);

            return val;
        }

        public int ReadInt32()
        {
            byte[] data = new byte[4];
            mObjectStream.Read(data, 0, data.Length);
            int val = BitConverter.ToInt32(data, 0);

            return val;
        }

        public void WriteString(string value)
        {
            // Defaults to ASCII, where characters outside that range are encoded as '?'.
            WriteString(value, Encoding.ASCII);
        }

        public string ReadString()
        {
            // The 2-byte length prefix is a byte count, so a string here takes at most 65535
            // bytes.
            ushort size = ReadUInt16();
            byte[] data = new byte[size];
            mObjectStream.Read(data, 0, size);
            string val = Encoding.ASCII.GetString(data);

            return val;
        }

        public void WriteString(string value, Encoding encoding)
        {
            // The prefix counts encoded bytes, not characters, and the reader must use the same
            // encoding.
            byte[] data = encoding.GetBytes(value);
            WriteUInt16((ushort)data.Length);
            mObjectStream.Write(data, 0, data.Length);
        }

        public string ReadString(Encoding encoding)
        {
            ushort size = ReadUInt16();
            byte[] data = new byte[size];
            mObjectStream.Read(data, 0, size);
            string val = encoding.GetString(data);

            return val;
        }

        private void WriteType(string name, object obj)
        {
            // Layout is type byte, ASCII name bytes, then a zero byte; an empty name gives just
            // the type byte and the terminator.
            SerializedType type = SerializationUtils.GetTypeID(obj);
            mObjectStream.WriteByte((byte)type);
            byte[] objName = Encoding.ASCII.GetBytes(name);
            mObjectStream.Write(objName, 0, objName.Length);
            mObjectStream.WriteByte((byte)0);
        }

        protected SerializedType WriteHeader(Type type)
        {
            // Same layout as WriteType but with an empty name, used for element-type headers that
            // need no object.
            SerializedType typeID = SerializationUtils.GetTypeID(type);
            mObjectStream.WriteByte((byte)typeID);
            // not named
            mObjectStream.WriteByte((byte)0);
            return typeID;
        }

        public SerializedType ReadHeader(out string name)
        {
            // ReadByte returns -1 at end of stream; any other value must match a defined
            // SerializedType before the name is read.
            int type = mObjectStream.ReadByte();
            if (type == -1)
            {
                throw new SerializationException("End of stream reached");
            }
            if (!Enum.IsDefined(typeof(SerializedType), (SerializedType)(byte)type))
            {
                throw new SerializationException("Not supported type");
            }
            name = ReadName(mObjectStream);

            return (SerializedType)(byte)type;
        }

        public SerializedType ReadHeader()
        {
            string ignored;
            var type = ReadHeader(out ignored);
            return type;
        }

        private static string ReadName(Stream stream)
        {
            StringBuilder str = new StringBuilder();

            // Reads bytes until a zero terminator or the end of the stream, mapping each byte
            // straight to a char.
            int ch = stream.ReadByte();

            while (ch != 0 && ch != -1)
            {
                str.Append(Convert.ToChar(ch));
                ch = stream.ReadByte();
            }

            return str.ToString();
        }
    }
}
