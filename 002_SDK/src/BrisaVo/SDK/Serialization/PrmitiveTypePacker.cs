/*
 * Writes and reads single primitive values as raw bytes for the packer framework. WriteContent
 * picks the encoding from the runtime type of the object, while ReadContent decodes using the
 * SerializedType given to the constructor, so a value reads back correctly only when that id
 * matches the written value's type. Most types go through ConvertFrom and UnPackValue at
 * BitConverter widths: 1 byte for bool, byte and sbyte, 2 for char and 16-bit integers, 4 for
 * 32-bit integers and float, and 8 for 64-bit integers, double, DateTime and TimeSpan. Decimal
 * takes a separate BinaryWriter/BinaryReader path, and no optional header is written or read.
 */
using System;
using System.IO;

namespace BrisaVo.SDK.Serialization
{
	internal class PrmitiveTypePacker : ADataPacker
	{
		/// <summary>
		/// Used only when reading; writing ignores it and inspects the object itself.
		/// </summary>
		SerializedType type;

		internal PrmitiveTypePacker( Stream strm, SerializedType tid )
			: base( strm )
		{
			type = tid;
		}

		protected override void WriteContent( object o )
		{
			byte[] buffer;

			if ( o is decimal ) {
				// C# decimal has more bytes than what BitConvertor can perform.
				BinaryWriter mWriter = new BinaryWriter( mObjectStream );
				mWriter.Write( (decimal)o );
			}
			else {
				buffer = ConvertFrom( o );
				mObjectStream.Write( buffer, 0, buffer.Length );
			}
		}

		protected override void WriteOptionalHeader( object o )
		{
			// Nothing to do - info is already in parent header (above).
		}

		protected override object ReadContent()
		{
			object o;
			// Decimal has no case in UnPackValue, so it is read back with
			// BinaryReader.ReadDecimal, matching the BinaryWriter used in WriteContent.
			if ( type != SerializedType.Decimal ) {
				o = UnPackValue( mObjectStream, type );
			}
			else {
				BinaryReader mReader = new BinaryReader( mObjectStream );
				o = mReader.ReadDecimal();
			}
			return o;
		}

		protected override void ReadOptionalHeader()
		{
			// Nothing to do - info is already in parent header (above).
		}

		/// <summary>
		/// Each type is tested in turn, and the first match decides the byte layout; a boxed enum
		/// matches none of the numeric checks, so it reaches the Enum test and gets
		/// NotSupportedException.
		/// </summary>
		private static byte[] ConvertFrom( object o )
		{
			if ( o is byte ) {
				// Byte and sbyte are written as a single byte, matching what UnPackValue reads
				// for Int8 and UInt8.
				return new byte[] { (byte)o };
			}
			if ( o is sbyte ) {
				// Unchecked keeps the two's-complement bits, so -1 is written as 0xFF, and the
				// Int8 case casts it back to -1.
				return new byte[] { unchecked( (byte)(sbyte)o ) };
			}
			if ( o is short ) {
				return BitConverter.GetBytes( (short)o );
			}
			if ( o is int ) {
				return BitConverter.GetBytes( (int)o );
			}
			if ( o is long ) {
				return BitConverter.GetBytes( (long)o );
			}
			if ( o is ushort ) {
				return BitConverter.GetBytes( (ushort)o );
			}
			if ( o is uint ) {
				return BitConverter.GetBytes( (uint)o );
			}
			if ( o is ulong ) {
				return BitConverter.GetBytes( (ulong)o );
			}
			if ( o is float ) {
				return BitConverter.GetBytes( (float)o );
			}
			if ( o is double ) {
				return BitConverter.GetBytes( (double)o );
			}
			if ( o is char ) {
				return BitConverter.GetBytes( (char)o );
			}
			if ( o is bool ) {
				return BitConverter.GetBytes( (bool)o );
			}
			// Only Ticks are written, so DateTimeKind is not kept; UnPackValue rebuilds the value
			// with new DateTime(ticks).
			if ( o is DateTime ) {
				return BitConverter.GetBytes( ( (DateTime)o ).Ticks );
			}
			if ( o is TimeSpan ) {
				return BitConverter.GetBytes( ( (TimeSpan)o ).Ticks );
			}
			if (o is Enum) {
				throw new NotSupportedException("Casting from Enum is not supported");
			}
			throw new ArgumentException( "Cannot convert object to the serializable format", "o" );
		}

		/// <summary>
		/// Converts the data from the stream (using its type) to an object.
		/// </summary>
		/// <param name="strm">Stream</param>
		/// <param name="t">Type of data in stream</param>
		/// <returns>Object</returns>
		internal static object UnPackValue( Stream strm, SerializedType t )
		{
			object o;
			// Eight bytes holds the widest fixed-size type read here; shorter types fill only the
			// leading bytes before BitConverter reads from index 0.
			byte[] buffer = new byte[ 8 ];

			switch ( t ) {
				case SerializedType.Boolean:
					strm.Read( buffer, 0, 1 );
					o = BitConverter.ToBoolean( buffer, 0 );
					break;
				case SerializedType.Char:
					strm.Read( buffer, 0, 2 );
					o = BitConverter.ToChar( buffer, 0 );
					break;
				case SerializedType.DateTime:
					strm.Read( buffer, 0, 8 );
					o = new DateTime( BitConverter.ToInt64( buffer, 0 ) );
					break;
				case SerializedType.Double:
					strm.Read( buffer, 0, 8 );
					o = BitConverter.ToDouble( buffer, 0 );
					break;
				case SerializedType.Single:
					strm.Read( buffer, 0, 4 );
					o = BitConverter.ToSingle( buffer, 0 );
					break;
				case SerializedType.Int8:
					// Single-byte types take ReadByte directly instead of using the buffer.
					o = (sbyte)strm.ReadByte();
					break;
				case SerializedType.UInt8:
					o = (byte)strm.ReadByte();
					break;
				case SerializedType.Int16:
					strm.Read( buffer, 0, 2 );
					o = BitConverter.ToInt16( buffer, 0 );
					break;
				case SerializedType.UInt16:
					strm.Read( buffer, 0, 2 );
					o = BitConverter.ToUInt16( buffer, 0 );
					break;
				case SerializedType.Int32:
					strm.Read( buffer, 0, 4 );
					o = BitConverter.ToInt32( buffer, 0 );
					break;
				case SerializedType.UInt32:
					strm.Read( buffer, 0, 4 );
					o = BitConverter.ToUInt32( buffer, 0 );
					break;
				case SerializedType.Int64:
					strm.Read( buffer, 0, 8 );
					o = BitConverter.ToInt64( buffer, 0 );
					break;
				case SerializedType.UInt64:
					strm.Read( buffer, 0, 8 );
					o = BitConverter.ToUInt64( buffer, 0 );
					break;
				case SerializedType.TimeSpan:
					strm.Read( buffer, 0, 8 );
					o = new TimeSpan( BitConverter.ToInt64( buffer, 0 ) );
					break;
				case SerializedType.Enum:
					throw new NotSupportedException( "Casting from Enum is not supported" );
				default:
					throw new ArgumentException( "Cannot convert object to the serializable format", "type" );
			}

			return o;
		}
	}
}
