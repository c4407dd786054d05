/*
 * Turns a setting into text with ToString and hands text back unchanged, so deserializing always
 * yields a string, whatever type was serialized.
 */
namespace BrisaVo.SDK.Serialization
{
    /// <summary>
    /// Provide serialization/deserialization logic for string settings.
    /// </summary>
    public class StringValueSerializer : IValueSerializer
    {
        public string Serialize(object value)
        {
            // A null value throws NullReferenceException here.
            string valueStr = value.ToString();
            return valueStr;
        }

        public object Deserialize(string valueStr)
        {
            object value = valueStr;
            return value;
        }
    }
}
