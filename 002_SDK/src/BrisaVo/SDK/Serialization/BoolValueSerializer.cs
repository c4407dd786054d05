/*
 * Stores bool values as ToString text ("True"/"False") and reads them back with bool.Parse, which
 * ignores case and throws on any other text.
 */
namespace BrisaVo.SDK.Serialization
{
    class BoolValueSerializer : IValueSerializer
    {
        public BoolValueSerializer()
        {
        }

        public string Serialize(object value)
        {
            var result = value.ToString();

            return result;
        }

        public object Deserialize(string representation)
        {
            var result = bool.Parse(representation);

            return result;
        }
    }
}
