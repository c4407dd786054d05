using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;

namespace BrisaVo.SDK.Serialization
{
	internal class SerializationHeader
	{
		private BinaryPackerFactory mFactory;

		internal SerializationHeader( BinaryPackerFactory factory )
		{
			mFactory = factory;
		}

		/// <summary>
		/// Packs a basic SerializationEntry's type and name only.
		/// The value is not packed in this method. To pack value,
		/// use the BinaryPackerFactory and a AValuePacker object.
		/// </summary>
		/// <param name="entry">ISerializationEntry object</param>
		/// <param name="strm">Stream to write the header to</param>
		/// <returns>SerializedType, the type of the entry</returns>
		internal SerializedType Pack( ISerializationEntry entry, Stream strm )
		{
            byte[] nameBytes;
			// The type is taken from the value, not from the entry's TypeID.
			SerializedType type = SerializationUtils.GetTypeID( entry.Value );

			// Write the SerializedType identifier - 1 byte
			// This is used to decide which packer to use to 
			// Unpack the data object that follows the header
			strm.WriteByte( (byte)type );
			// Write the Name
			nameBytes = Encoding.ASCII.GetBytes( entry.Name );
			// A name containing a zero character would end the name early when read back.
			strm.Write( nameBytes, 0, nameBytes.Length );
			// Write termintor char to string (byte = 0)
			strm.WriteByte( (byte)0 );

			return type;
		}

		internal static SerializedType PackHeader( string name, object value, Stream strm )
		{
            byte[] nameBytes;
			var type = SerializationUtils.GetTypeID( value );

			// Write the SerializedType identifier - 1 byte
			// This is used to decide which packer to use to 
			// Unpack the data object that follows the header
			strm.WriteByte( (byte)type );
			// Write the Name
			nameBytes = Encoding.ASCII.GetBytes( name );
			strm.Write( nameBytes, 0, nameBytes.Length );
			// Write termintor char to string (byte = 0)
			strm.WriteByte( (byte)0 );

			return type;
		}

		public byte UnPack( Stream strm, out string name )
		{
			byte type = ReadType( strm );
			name = ReadASCIIString( strm );
			return type;
		}

		internal static byte ReadType( Stream strm )
		{
			var _val = strm.ReadByte();
			if ( _val == -1 )
				throw new SerializationException( "Type not can not be read" );

			// The int is narrowed to byte first, to match the enum's underlying type that
			// IsDefined compares against.
			if ( !Enum.IsDefined( typeof( SerializedType ), (byte)_val ) )
				throw new SerializationException( "Value does not represent a valid SerializedType" );
			
			return (byte)_val;
		}

		internal static string ReadASCIIString( Stream strm )
		{
			StringBuilder _builder = new StringBuilder();
			// Read through the stream until a terminating char is found
			int i = strm.ReadByte();
			// Stops at the zero terminator or at end of stream, so a truncated name comes back
			// without an error.
			while ( i != 0 && i != -1 ) {
				_builder.Append( Convert.ToChar( i ) );
				i = strm.ReadByte();
			}
			return _builder.ToString();
		}

	}
}
