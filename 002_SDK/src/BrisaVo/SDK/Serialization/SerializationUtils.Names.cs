/*
 * Holds the fixed strings of the serialization code: one lowercase type name for each kind of
 * serialized value, and two message parts used when a serializable class lacks the constructor
 * that reads serialized data.
 */
namespace BrisaVo.SDK.Serialization
{
    /// <summary>
    /// The type names of CodeToString/StringToCode (the same names the newer SerializationTypes
    /// uses) and the messages of CreateObject.
    /// </summary>
    partial class SerializationUtils
    {
        /// <summary>
        /// The names appear in the same order as the SerializedType codes, from Null through Array.
        /// Array values are named "list" rather than "array".
        /// </summary>
        private const string C_NULL = "null";
        private const string C_END_OBJECT = "endobject";
        private const string C_OBJECT = "object";
        private const string C_GUID_SERIALIZABLE_GUID = "guidobject";
        private const string C_GUID_SERIALIZABLE_GUID2 = "guidobject2";
        private const string C_BOOLEAN = "bool";
        private const string C_CHAR = "char";
        private const string C_DATETIME = "timestamp";
        private const string C_TIMESPAN = "timespan";
        private const string C_DECIMAL = "decimal";
        private const string C_DOUBLE = "double";
        private const string C_SINGLE = "float";
        private const string C_INT8 = "int8";
        private const string C_UINT8 = "uint8";
        private const string C_INT16 = "int16";
        private const string C_UINT16 = "uint16";
        private const string C_INT32 = "int32";
        private const string C_UINT32 = "uint32";
        private const string C_INT64 = "int64";
        private const string C_UINT64 = "uint64";
        private const string C_STRING = "string";
        private const string C_ENUM = "enum";
        private const string C_OBJ_ARRAY = "list";

        /// <summary>
        /// The two parts read as one sentence when a class name is placed between them. The first
        /// part ends in a space and the second begins with a semicolon.
        /// </summary>
        private const string MSG_NO_ANYPUBLIC_CONSTR = "No constructor taking MxSerializationInfo in ";
        private const string MSG_NEW_INHERITUP = "; a serializable class and each class derived from it need one.";
    }
}
