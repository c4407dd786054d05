/*
 * Writes and reads one primitive value as raw bytes on the base stream. Writing picks its encoding
 * from the runtime type of the value, while reading picks it from the SerializedType given at
 * construction, so both sides must agree. Decimals go through BinaryWriter and BinaryReader, and
 * all other types use BitConverter in the machine's byte order. DateTime and TimeSpan travel as
 * 64-bit tick counts. A primitive has no fields or trailing data, so WriteFields and
 * EndTypeSpecific write nothing.
 */
using BrisaVo.SDK.Serialization;
using System;
using System.IO;

internal sealed class PrimitiveSerializer : StreamSerializer
{
	/// <summary>
	/// Used only by ReadObject to choose the decoder. Writing ignores it.
	/// </summary>
	private readonly SerializedType _type;

	internal PrimitiveSerializer(Stream stream, SerializedType type) : base(stream)
	{
		_type = type;
	}

	protected override void WriteObject(object value)
	{
		if (value is decimal)
		{
			// BitConverter has no decimal overload, so BinaryWriter writes the 16-byte decimal. It
			// is not disposed, because disposing would also close the shared stream.
			var writer = new BinaryWriter(Stream);
			writer.Write((decimal)value);
		}
		else
		{
			var buffer = GetBytes(value);
			Stream.Write(buffer, 0, buffer.Length);
		}
	}

	protected override void WriteFields(object value)
	{
	}

	protected override object ReadObject()
	{
		// Decimals are read with BinaryReader to match the BinaryWriter used in WriteObject.
		var result = _type == SerializedType.Decimal
			? new BinaryReader(Stream).ReadDecimal()
			: ReadPrimitive(Stream, _type);

		return result;
	}

	protected override void EndTypeSpecific()
	{
	}

	private static byte[] GetBytes(object value)
	{
		byte[] buffer;

		if (value is byte)
		{
			// Bytes and sbytes are written as one byte, as ReadPrimitive reads Int8 and UInt8.
			buffer = new[] { (byte)value };
		}
		else if (value is sbyte)
		{
			// The unchecked cast keeps the bit pattern. For example, -1 is written as 255, and the
			// Int8 case of ReadPrimitive casts it back to -1.
			buffer = new[] { unchecked((byte)(sbyte)value) };
		}
		else if (value is short)
		{
			buffer = BitConverter.GetBytes((short)value);
		}
		else if (value is int)
		{
			buffer = BitConverter.GetBytes((int)value);
		}
		else if (value is long)
		{
			buffer = BitConverter.GetBytes((long)value);
		}
		else if (value is ushort)
		{
			buffer = BitConverter.GetBytes((ushort)value);
		}
		else if (value is uint)
		{
			buffer = BitConverter.GetBytes((uint)value);
		}
		else if (value is ulong)
		{
			buffer = BitConverter.GetBytes((ulong)value);
		}
		else if (value is float)
		{
			buffer = BitConverter.GetBytes((float)value);
		}
		else if (value is double)
		{
			buffer = BitConverter.GetBytes((double)value);
		}
		else if (value is char)
		{
			buffer = BitConverter.GetBytes((char)value);
		}
		else if (value is bool)
		{
			buffer = BitConverter.GetBytes((bool)value);
		}
		else if (value is DateTime)
		{
			// Only Ticks are stored, so Kind is lost and a read-back DateTime is Unspecified.
			buffer = BitConverter.GetBytes(((DateTime)value).Ticks);
		}
		else if (value is TimeSpan)
		{
			buffer = BitConverter.GetBytes(((TimeSpan)value).Ticks);
		}
		else if (value is Enum)
		{
			throw new NotSupportedException("Enum type is not supported, user short, int or long instead!");
		}
		else
		{
			throw new ArgumentException(StringPool.GetString(-854577247), nameof(value));
		}

		return buffer;
	}

	/// <summary>
	/// One 8-byte buffer covers the widest fixed-size value. Each case fills only the bytes it
	/// needs from the start and decodes at offset 0.
	/// </summary>
	internal static object ReadPrimitive(Stream stream, SerializedType type)
	{
		var buffer = new byte[8];
		object result;

		switch (type)
		{
			// BitConverter writes a bool as one byte and a char as two, matching these reads.
			case SerializedType.Boolean:
				stream.Read(buffer, 0, 1);
				result = BitConverter.ToBoolean(buffer, 0);
				break;
			case SerializedType.Char:
				stream.Read(buffer, 0, 2);
				result = BitConverter.ToChar(buffer, 0);
				break;
			case SerializedType.DateTime:
				stream.Read(buffer, 0, 8);
				result = new DateTime(BitConverter.ToInt64(buffer, 0));
				break;
			case SerializedType.Double:
				stream.Read(buffer, 0, 8);
				result = BitConverter.ToDouble(buffer, 0);
				break;
			case SerializedType.Single:
				stream.Read(buffer, 0, 4);
				result = BitConverter.ToSingle(buffer, 0);
				break;
			case SerializedType.Int8:
				result = (sbyte)stream.ReadByte();
				break;
			case SerializedType.UInt8:
				result = (byte)stream.ReadByte();
				break;
			case SerializedType.Int16:
				stream.Read(buffer, 0, 2);
				result = BitConverter.ToInt16(buffer, 0);
				break;
			case SerializedType.UInt16:
				stream.Read(buffer, 0, 2);
				result = BitConverter.ToUInt16(buffer, 0);
				break;
			case SerializedType.Int32:
				stream.Read(buffer, 0, 4);
				result = BitConverter.ToInt32(buffer, 0);
				break;
			case SerializedType.UInt32:
				stream.Read(buffer, 0, 4);
				result = BitConverter.ToUInt32(buffer, 0);
				break;
			case SerializedType.Int64:
				stream.Read(buffer, 0, 8);
				result = BitConverter.ToInt64(buffer, 0);
				break;
			case SerializedType.UInt64:
				stream.Read(buffer, 0, 8);
				result = BitConverter.ToUInt64(buffer, 0);
				break;
			case SerializedType.TimeSpan:
				stream.Read(buffer, 0, 8);
				result = new TimeSpan(BitConverter.ToInt64(buffer, 0));
				break;
			// Enums are rejected on read as well, so enums are refused in both directions.
			case SerializedType.Enum:
				throw new NotSupportedException("Enum type is not supported, user short, int or long instead!");
			default:
				throw new ArgumentException(StringPool.GetString(-854577247), nameof(type));
		}

		return result;
	}
}
