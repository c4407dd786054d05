/*
 * Public contract that converts a value to a string and back to an object.
 */
namespace BrisaVo.SDK.Serialization
{
    public interface IValueSerializer
    {
        string Serialize(object value);
        object Deserialize(string valueStr);
    }
}
