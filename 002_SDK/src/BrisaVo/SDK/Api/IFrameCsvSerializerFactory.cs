using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Api
{
    /// <summary>
    /// Makes frame CSV serializers for a delimiter.
    /// </summary>
    public interface IFrameCsvSerializerFactory
    {
        IFrameCsvSerializer Create(char delimiter);
    }
}
