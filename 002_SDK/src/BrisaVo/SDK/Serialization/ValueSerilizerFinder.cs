/*
 * Returns a new serializer on each call, chosen by exact type match: string, bool or
 * System.Drawing.Color; any other type ends in NotSupportedException.
 */
using System;
using System.Drawing;

namespace BrisaVo.SDK.Serialization
{
    class ValueSerilizerFinder
    {
        public IValueSerializer Find(Type settingsType)
        {
            if (settingsType == typeof(String))
            {
                return new StringValueSerializer();
            }

            if (settingsType == typeof(bool))
            {
                return new BoolValueSerializer();
            }

            if (settingsType == typeof(Color))
            {
                return new ColorValueSerializer();
            }

            // A null settingsType also ends up here, because every equality test above fails.
            throw new NotSupportedException($@"Type {settingsType} doesn't support serialization");
        }
    }
}
