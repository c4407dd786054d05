using System.IO;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Serialization
{
    /// <summary>
    /// Writes an object to a stream and reads it back.
    /// </summary>
    internal interface ISerializeService
    {
        void Serialize(Stream stream, object value);
        IMxSerializable Deserialize(Stream stream);
    }
}
