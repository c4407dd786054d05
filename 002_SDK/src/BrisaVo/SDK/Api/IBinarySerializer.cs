/*
 * Contract that writes an object to a stream and reads an IMxSerializable back.
 */
using System.IO;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Api
{
    public interface IBinarySerializer
    {
        void Serialize(Stream stream, object value);
        IMxSerializable Deserialize(Stream stream);
    }
}
