/*
 * Maps CLR types to SerializedType codes and back, turns those codes into the C_ text constants
 * and parses them again, finds types by serialization guid or by assembly and class name, and
 * builds objects through a constructor that takes one MxSerializationInfo. Guids come only from a
 * SerializationGuidAttribute declared on the type itself, never from a base type. Two static
 * caches back the lookups. The guid table is filled once, on the first FindType(Guid) call, and is
 * never rebuilt. The name table gains one entry per successful FindType(string, string).
 * CodeToString and StringToCode cover the same 23 codes, so a code turned into text and parsed
 * back comes out unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BrisaVo.SDK.Exceptions;

namespace BrisaVo.SDK.Serialization
{
    /// <summary>
    /// Serialization utilities helper class
    /// </summary>
    partial class SerializationUtils
    {
        /// <summary>
        /// Guid-to-type table; it stays null until LoadAvailableTypes runs, and null is the sign
        /// that no scan has happened yet.
        /// </summary>
        private static Dictionary<Guid, Type> SERIALIZABLE_TYPES;
        /// <summary>
        /// Cache of found types keyed as "SimpleAssemblyName!ClassName"; only hits are stored, so a
        /// name that was not found is searched for again on every call.
        /// </summary>
        private static Dictionary<string, Type> SERIALIZABLE_TYPES_FullName = new Dictionary<string, Type>();
        /// <summary>
        /// Parameter list that CreateObject passes to GetConstructor: exactly one
        /// MxSerializationInfo.
        /// </summary>
        public static readonly Type[] CtorTypes = new Type[] { typeof(MxSerializationInfo) };

        /// <summary>
        /// Returns Guid value key for the incoming type
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Guid GetSerializationGuid(Type type)
        {
            // Returning Guid.Empty for null lets GetGuidsHierarchy stop once BaseType runs past
            // System.Object and yields null.
            if (type == null)
                return Guid.Empty;

            // Passing false for inherit means a subclass without its own attribute gets Guid.Empty
            // even when its base class carries one; when several attributes are found, only the
            // first counts.
            SerializationGuidAttribute[] attributes = (SerializationGuidAttribute[])type.GetCustomAttributes(typeof(SerializationGuidAttribute), false);
            return (attributes.Length > 0) ? attributes[0].GUID : Guid.Empty;
        }

        /// <summary>
        /// Returns gui hierarchy for the serialized object
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static ICollection<Guid> GetGuidsHierarchy(Type type)
        {
            // Collects guids from the given type up its base chain, most derived first, and stops
            // at the first type without its own guid. Example: for C : B : A where C and A carry
            // guids but B does not, the result holds only C's guid.
            LinkedList<Guid> guids = new LinkedList<Guid>();
            Guid guid = SerializationUtils.GetSerializationGuid(type);

            while (!Guid.Empty.Equals(guid))
            {
                guids.AddLast(guid);
                type = type.BaseType;
                guid = SerializationUtils.GetSerializationGuid(type);
            }

            return guids;
        }

        public static bool HasSerializationGuid(Type type)
        {
            return (SerializationUtils.GetSerializationGuid(type) != Guid.Empty);
        }

        /// <summary>
        /// Unlike the guid lookup, a missing SerializationVersion attribute is an error here: a
        /// plain Exception naming the type is thrown.
        /// </summary>
        public static int GetSerializationVersion(Type type)
        {
            SerializationVersionAttribute[] attributes = (SerializationVersionAttribute[])type.GetCustomAttributes(typeof(SerializationVersionAttribute), false);

            if (attributes.Length == 0)
                throw new Exception(@"Can't find SerializationVersion attribute for type: " + type.ToString());

            return attributes[0].Version;
        }

    

        public static Type FindType(string className, string assemblyName)
        {
            // Reduces a full name such as "Lib, Version=..., Culture=neutral" to its simple name
            // "Lib", so callers may pass either form and reach the same cache key.
            string _assemblyName = (new AssemblyName(assemblyName)).Name;
            if (!_assemblyName.Equals(assemblyName))
                assemblyName = _assemblyName; //Get SDK assembly name
          
            // Example: assembly "Lib" and class "Lib.Chart" give the key "Lib!Lib.Chart".
            string key = assemblyName + @"!" + className; //Generated key cache

            if (SERIALIZABLE_TYPES_FullName.ContainsKey(key))
                return SERIALIZABLE_TYPES_FullName[key];

            Type type = null;

            // Only assemblies already loaded in the current AppDomain are searched; nothing is
            // loaded here. When several loaded assemblies share the simple name, the first one in
            // GetAssemblies order that defines className wins.
            var array = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly assembly in array)
            {
                if ((new AssemblyName(assembly.FullName)).Name.Equals(assemblyName))
                {
                    // Assembly.GetType expects the namespace-qualified name and returns null,
                    // rather than throwing, when the type is absent.
                    type = assembly.GetType(className);
                    if (type != null)
                    {
                        SERIALIZABLE_TYPES_FullName.Add(key, type);
                        return type;
                    }
                }
            }

            // A miss is not cached, so a later call retries and finds the type if its assembly has
            // been loaded since.
            return null;
        }

        /// <summary>
        /// Find type by guid
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static Type FindType(Guid guid)
        {
            // An empty guid returns null at once, without triggering the one-time scan.
            if (Guid.Empty.Equals(guid))
                return null;

            // The first call pays for scanning every matching assembly; later calls only read the
            // table.
            LoadAvailableTypes();

            return SERIALIZABLE_TYPES.ContainsKey(guid) ? SERIALIZABLE_TYPES[guid] : null;
        }

        private static void LoadAvailableTypes()
        {
            // Once the table exists it is never rebuilt, so a type whose assembly loads after the
            // first scan can't be found by guid.
            if (SERIALIZABLE_TYPES != null)
                return;

            SERIALIZABLE_TYPES = new Dictionary<Guid, Type>();

            // Only assemblies whose full name begins with "BrisaVo" and that are already loaded
            // at the first call are scanned.
            var array = AppDomain.CurrentDomain.GetAssemblies().Where(assembly => assembly.FullName.StartsWith(@"BrisaVo"));
            //due to performance issue we reduce count of the processed assemblies

            foreach (Assembly assembly in array)
            {
                // A guid carried by two types (the Core's two chart painter generations) maps to
                // the first one found.
                foreach (Type type in assembly.GetTypes())
                {
                    // Every type that GetTypes returns is checked, including non-public and nested
                    // ones; types without a guid are skipped.
                    Guid guid = GetSerializationGuid(type);
                    if (!Guid.Empty.Equals(guid) && !SERIALIZABLE_TYPES.ContainsKey(guid))
                        SERIALIZABLE_TYPES.Add(guid, type);
                }
            }
        }

        /// <summary>
        /// Returns the SerializedType code for the incoming object
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static SerializedType GetTypeID(object obj)
        {
            // A null object maps to SerializedType.Null without its type being inspected.
            return (obj == null) ? SerializedType.Null : GetTypeID(obj.GetType());
        }

        /// <summary>
        /// Return the SerializedType code for the incoming type
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static SerializedType GetTypeID(Type type)
        {
            // The checks run in order and the first match wins: exact primitive and common struct
            // types first, then arrays, enums, interfaces with a guid, IMxSerializable types with
            // a guid, and finally any type whose namespace starts with "System" or "BrisaVo".
            // Example: int[] gives Array, Nullable<int> or DateTimeOffset falls through to Object
            // by its System namespace, and a class in another namespace with no guid throws
            // EldedexException.
            if (type == typeof(bool))
                return SerializedType.Boolean;

            if (type == typeof(char))
                return SerializedType.Char;

            if (type == typeof(SByte))
                return SerializedType.Int8;

            if (type == typeof(Byte))
                return SerializedType.UInt8;

            if (type == typeof(Int16))
                return SerializedType.Int16;

            if (type == typeof(UInt16))
                return SerializedType.UInt16;

            if (type == typeof(Int32))
                return SerializedType.Int32;

            if (type == typeof(UInt32))
                return SerializedType.UInt32;

            if (type == typeof(Int64))
                return SerializedType.Int64;

            if (type == typeof(UInt64))
                return SerializedType.UInt64;

            if (type == typeof(Single))
                return SerializedType.Single;

            if (type == typeof(Double))
                return SerializedType.Double;

            if (type == typeof(DateTime))
                return SerializedType.DateTime;

            if (type == typeof(TimeSpan))
                return SerializedType.TimeSpan;

            if (type == typeof(decimal))
                return SerializedType.Decimal;

            if (type == typeof(string))
                return SerializedType.String;

            // Every array type, whatever its element type or rank, derives from System.Array and
            // lands here, so the element type is not part of the code.
            if (type.IsSubclassOf(typeof(Array)))
                return SerializedType.Array;

            if (type.IsEnum)
                return SerializedType.Enum;

            // An interface gets the guid-object code only if the interface itself carries the guid
            // attribute.
            if (type.IsInterface && HasSerializationGuid(type))//Interface with serialization guid
                return SerializedType.SerializableGuidObject2;

            // GetInterface by full name also finds the interface when a base class implements it,
            // but the guid must still be declared on this exact type; without it, the type drops
            // to the namespace check below.
            if (type.GetInterface(@"BrisaVo.SDK.Serialization.IMxSerializable") != null && HasSerializationGuid(type))
                return SerializedType.SerializableGuidObject2;

            // StartsWith is a plain prefix test, so any namespace beginning with these letters
            // qualifies.
            if (type.Namespace.StartsWith(@"System") || type.Namespace.StartsWith(@"BrisaVo"))
                return SerializedType.Object;

            throw new EldedexException("Not supported serialization type: " + type);
        }

        /// <summary>
        /// Returns the Type for the incoming SerializedType code
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static Type GetType(SerializedType code)
        {
            // This is not an exact inverse of GetTypeID. Null and Object both give object, and
            // Array gives System.Array with no element type. Enum throws because the enum type
            // can't be recovered from the code alone. Codes with no case, such as EndObject and
            // the two guid-object codes, fall through to object.
            switch (code)
            {
                case SerializedType.Array:
                    return typeof(Array);

                case SerializedType.Boolean:
                    return typeof(bool);

                case SerializedType.Char:
                    return typeof(char);

                case SerializedType.DateTime:
                    return typeof(DateTime);

                case SerializedType.Decimal:
                    return typeof(Decimal);

                case SerializedType.Double:
                    return typeof(Double);

                case SerializedType.Int16:
                    return typeof(Int16);

                case SerializedType.UInt16:
                    return typeof(UInt16);

                case SerializedType.Int32:
                    return typeof(Int32);

                case SerializedType.UInt32:
                    return typeof(UInt32);

                case SerializedType.Int64:
                    return typeof(Int64);

                case SerializedType.UInt64:
                    return typeof(UInt64);

                case SerializedType.UInt8:
                    return typeof(Byte);

                case SerializedType.Int8:
                    return typeof(SByte);

                case SerializedType.Null:
                    return typeof(object);

                case SerializedType.Object:
                    return typeof(object);

                case SerializedType.Single:
                    return typeof(Single);

                case SerializedType.String:
                    return typeof(string);

                case SerializedType.TimeSpan:
                    return typeof(TimeSpan);

                case SerializedType.Enum:
                    throw new System.NotSupportedException(@"Can't return type for SerializedType.ENUM because type parameter wasn't serialized");
            }

            return typeof(object);
        }

        /// <summary>
        /// Create object instance with non-public serialization constructor
        /// </summary>
        /// <param name="type"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public static object CreateObject(Type type, MxSerializationInfo info)
        {
            // Looks for a constructor, public or not, whose sole parameter is an
            // MxSerializationInfo, matching CtorTypes.
            ConstructorInfo constructor = type.GetConstructor(
                BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance,
                null,
                CtorTypes,
                null);

            object obj = null;
            // With no such constructor, an ArgumentException is thrown, built from
            // MSG_NO_ANYPUBLIC_CONSTR, the type and MSG_NEW_INHERITUP.
            if (constructor != null)
            {
                // Exceptions thrown by the constructor arrive wrapped in TargetInvocationException
                // and are unwrapped, so callers see the original one. A MemberAccessException,
                // raised for instance when the type is abstract, is swallowed and the method
                // returns null, so callers must allow for a null result.
                try
                {
                    object[] _params = new object[] { info };
                    obj = constructor.Invoke(_params);
                }
                catch (TargetInvocationException ex)
                {
                    throw ex.InnerException;
                }
                catch (System.MemberAccessException)
                { }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
                throw new System.ArgumentException(MSG_NO_ANYPUBLIC_CONSTR + type + MSG_NEW_INHERITUP);

            return obj;
        }

        /// <summary>
        /// Turns a code into text for the stream, the reverse of StringToCode; any code outside the
        /// 23 listed throws.
        /// </summary>
        public static string CodeToString(SerializedType serializedType)
        {
            switch (serializedType)
            {
                case (SerializedType.Array):
                    return C_OBJ_ARRAY;
                case (SerializedType.Boolean):
                    return C_BOOLEAN;
                case (SerializedType.Char):
                    return C_CHAR;
                case (SerializedType.DateTime):
                    return C_DATETIME;
                case (SerializedType.TimeSpan):
                    return C_TIMESPAN;
                case (SerializedType.Decimal):
                    return C_DECIMAL;
                case (SerializedType.Double):
                    return C_DOUBLE;
                case (SerializedType.Single):
                    return C_SINGLE;
                case (SerializedType.Int8):
                    return C_INT8;
                case (SerializedType.UInt8):
                    return C_UINT8;
                case (SerializedType.Int16):
                    return C_INT16;
                case (SerializedType.UInt16):
                    return C_UINT16;
                case (SerializedType.Int32):
                    return C_INT32;
                case (SerializedType.UInt32):
                    return C_UINT32;
                case (SerializedType.Int64):
                    return C_INT64;
                case (SerializedType.UInt64):
                    return C_UINT64;
                case (SerializedType.Null):
                    return C_NULL;
                case (SerializedType.EndObject):
                    return C_END_OBJECT;
                case (SerializedType.Object):
                    return C_OBJECT;
                case (SerializedType.SerializableGuidObject):
                    return C_GUID_SERIALIZABLE_GUID;
                case (SerializedType.SerializableGuidObject2):
                    return C_GUID_SERIALIZABLE_GUID2;
                case (SerializedType.String):
                    return C_STRING;
                case (SerializedType.Enum):
                    return C_ENUM;
                default:
                    throw new Exception(@"Fail while serializing object");
            }
        }

        /// <summary>
        /// Turns text back into a code; any string that matches none of the C_ constants throws a
        /// plain Exception.
        /// </summary>
        public static SerializedType StringToCode(string s)
        {
            switch (s)
            {
                case (C_OBJ_ARRAY):
                    return SerializedType.Array;
                case (C_BOOLEAN):
                    return SerializedType.Boolean;
                case (C_CHAR):
                    return SerializedType.Char;
                case (C_DATETIME):
                    return SerializedType.DateTime;
                case (C_TIMESPAN):
                    return SerializedType.TimeSpan;
                case (C_DECIMAL):
                    return SerializedType.Decimal;
                case (C_DOUBLE):
                    return SerializedType.Double;
                case (C_SINGLE):
                    return SerializedType.Single;
                case (C_INT8):
                    return SerializedType.Int8;
                case (C_UINT8):
                    return SerializedType.UInt8;
                case (C_INT16):
                    return SerializedType.Int16;
                case (C_UINT16):
                    return SerializedType.UInt16;
                case (C_INT32):
                    return SerializedType.Int32;
                case (C_UINT32):
                    return SerializedType.UInt32;
                case (C_INT64):
                    return SerializedType.Int64;
                case (C_UINT64):
                    return SerializedType.UInt64;
                case (C_NULL):
                    return SerializedType.Null;
                case (C_STRING):
                    return SerializedType.String;
                case (C_END_OBJECT):
                    return SerializedType.EndObject;
                case (C_OBJECT):
                    return SerializedType.Object;
                case (C_GUID_SERIALIZABLE_GUID):
                    return SerializedType.SerializableGuidObject;
                case (C_GUID_SERIALIZABLE_GUID2):
                    return SerializedType.SerializableGuidObject2;
                case (C_ENUM):
                    return SerializedType.Enum;
                default:
                    throw new Exception(@"Fail while deserializing wrong byte code");
            }
        }
    }
}
