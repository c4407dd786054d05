/*
 * Creates CSV frame serializers, handing the one-character delimiter on as a string.
 */
using BrisaVo.SDK.Api;

namespace BrisaVo.SDK.Serialization
{
    public class FrameCsvSerializerFactory : IFrameCsvSerializerFactory
    {
        public IFrameCsvSerializer Create(char delimiter)
        {
            IFrameCsvSerializer result = new FrameCsvSerializer(delimiter.ToString());
            return result;
        }
    }
}
