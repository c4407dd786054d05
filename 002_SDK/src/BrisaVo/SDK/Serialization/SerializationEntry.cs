/*
 * Holds a name, a value and a one-byte type id for serialization; the two-argument constructors
 * leave the id at 0.
 */
using System.Reflection;

namespace BrisaVo.SDK.Serialization
{
	/// <summary>
	/// Simple implementation of ISerializationEntry
	/// </summary>
	internal struct SerializationEntry : ISerializationEntry
	{
		private object mValue;
		private byte mTypeID;
		private string mName;

		internal SerializationEntry( string name, object value ) : this( name, value, (byte)0 ) { }

		internal SerializationEntry( string name, object value, byte type )
		{
			mName = name;
			mValue = value;
			mTypeID = type;
		}

		/// <summary>
		/// Reads the field from the object passed as value, so Value is the field's content and
		/// Name the field's name.
		/// </summary>
		internal SerializationEntry( FieldInfo fldInfo, object value )
			: this( fldInfo.Name, fldInfo.GetValue( value ) )
		{
		}

		#region ISerializationEntry Members

		public string Name 
		{
			get {
				return mName;
			}
			set {
				mName = value;
			}
		}

		public object Value 
		{
			get {
				return mValue;
			}
			set {
				mValue = value;
			}
		}

		/// <summary>
		/// Null whenever Value is null, since there is no runtime type to report.
		/// </summary>
		public System.Type ObjectType 
		{
			get {
				return ( mValue == null ) ? null : mValue.GetType();
			}
		}

		public byte TypeID 
		{
			get {
				return mTypeID;
			}
		}

		#endregion

	}
}
