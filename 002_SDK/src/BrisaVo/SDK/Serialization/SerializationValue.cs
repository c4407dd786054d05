/*
 * Pairs a name with a boxed value-type payload and a byte SerializedType code. The two-argument
 * constructor sets the code to 0, and ObjectType reports null while the value is null.
 */
using System;

namespace BrisaVo.SDK.Serialization
{
    struct SerializationValue : ISerializationEntry
    {
        byte g_typeID; ValueType g_value; string g_name;

        internal SerializationValue(string name, ValueType value)
            : this(name, value, 0)
        {
        }

        internal SerializationValue(string name, ValueType value, byte typeID)
        {
            g_name = name;
            g_value = value;
            g_typeID = typeID;
        }

        public String Name { get { return g_name; } set { g_name = value; } }
        /// <summary>
        /// Because of the cast, assigning a reference-type object throws InvalidCastException; null
        /// is accepted.
        /// </summary>
        public Object Value { get { return g_value; } set { g_value = (ValueType)value; } }
        public Type ObjectType { get { return (g_value == null) ? null : g_value.GetType(); } }

        /// <summary>
        /// SerializedType code for this value
        /// </summary>
        public byte TypeID { get { return g_typeID; } }
    }
}
