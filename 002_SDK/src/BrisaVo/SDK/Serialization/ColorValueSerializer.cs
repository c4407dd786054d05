/*
 * Stores a Color as its Name and restores it with Color.FromName, so a color comes back only
 * through that name.
 */
namespace BrisaVo.SDK.Serialization
{
    using System.Drawing;

    class ColorValueSerializer : IValueSerializer
    {
        public ColorValueSerializer()
        {
        }

        public string Serialize(object value)
        {
            // The value must be a Color; anything else fails this cast.
            Color color = (Color)value;
            var result = color.Name;

            return result;
        }

        public object Deserialize(string representation)
        {
            var result = Color.FromName(representation);

            return result;
        }
    }
}
