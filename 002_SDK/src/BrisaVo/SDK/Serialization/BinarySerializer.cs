/*
 * Writes a stream as the two magic bytes followed by one packed object graph. Deserialize checks
 * those bytes, reads the root type header with a base packer, picks the matching packer and
 * returns the result as IMxSerializable.
 */
namespace BrisaVo.SDK.Serialization
{
    using System.IO;
    using BrisaVo.SDK.Api;
    using BrisaVo.SDK.Exceptions;

    class BinarySerializer : IBinarySerializer
    {
        public BinarySerializer()
        {
        }

        private static readonly byte[] _MAGIC_NUMBER = { (byte)'W', (byte)'w' };

        public void Serialize(Stream stream, object graph)
        {
            stream.Write(_MAGIC_NUMBER, 0, _MAGIC_NUMBER.Length);
            IDataPacker packer = BinaryPackerFactory.GetPacker(graph, stream);
            packer.Pack(graph);
        }

        public IMxSerializable Deserialize(Stream stream)
        {
            byte[] data = new byte[2];
            // A short read or either byte not matching is reported as a user-facing "not a valid
            // application data file" error.
            if (stream.Read(data, 0, data.Length) != _MAGIC_NUMBER.Length
                || data[0] != _MAGIC_NUMBER[0] || data[1] != _MAGIC_NUMBER[1])
            {
                throw new EldedexException(new UserMessage("The file you are trying to open is not a valid application data file."));
            }
            var dataPacker = new ADataPacker(stream);
            string ignore;
            SerializedType serializedType = dataPacker.ReadHeader(out ignore);
            IDataPacker packer = BinaryPackerFactory.GetPacker(serializedType, stream);
            // A root that does not implement IMxSerializable makes this cast throw; a Null root
            // gives null.
            IMxSerializable obj = (IMxSerializable)packer.UnPack();
            return obj;
        }
    }
}
