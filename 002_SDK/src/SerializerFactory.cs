/*
 * Maps a SerializedType to the ValueWriter that handles it. Null, string, array, object and the
 * two serializable-object kinds each get their own writer. Enum is refused here, and every other
 * type goes to PrimitiveSerializer. The two helpers first derive the SerializedType from a
 * System.Type or a runtime value.
 */
using BrisaVo.SDK.Serialization;
using System;
using System.IO;

internal sealed class SerializerFactory
{
	internal static ValueWriter CreateSerializer(SerializedType type, Stream stream)
	{
		switch (type)
		{
			case SerializedType.Null:
				return new StreamSerializer(stream);
			case SerializedType.String:
				return new StringSerializer(stream);
			case SerializedType.Array:
				return new ArraySerializer(stream);
			case SerializedType.Object:
				return new SerializerBase(stream, type);
			case SerializedType.SerializableGuidObject:
				return new MxSerializer(stream, type);
			case SerializedType.SerializableGuidObject2:
				return new SerializableObjectSerializer(stream, type);
			case SerializedType.Enum:
				throw new NotSupportedException("Enum type is not supported, user short, int or long instead!");
			// PrimitiveSerializer receives the type because its ReadObject decodes by it.
			default:
				return new PrimitiveSerializer(stream, type);
		}
	}

	internal static ValueWriter CreateSerializerForType(Type type, Stream stream)
	{
		var result = CreateSerializer(SerializationTypes.ToSerializedType(type), stream);
		return result;
	}

	/// <summary>
	/// Uses the runtime value, so the writer matches the value's actual type.
	/// </summary>
	internal static ValueWriter CreateSerializerForValue(object value, Stream stream)
	{
		var result = CreateSerializer(SerializationTypes.GetSerializedType(value), stream);
		return result;
	}
}
