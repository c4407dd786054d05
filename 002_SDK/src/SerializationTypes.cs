using BrisaVo.SDK.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>
/// Maps serialization GUIDs and serialized type codes to runtime types, and creates instances
/// through their deserialization constructor. The caches are static, so they live for the whole
/// application domain.
/// </summary>
internal sealed class SerializationTypes
{

    /// <summary>
    /// Stays null until the first lookup by GUID; LoadTypes fills it once and never rebuilds it.
    /// </summary>
    private static Dictionary<Guid, System.Type> _guidToTypeMapping;

    /// <summary>
    /// The key is the short assembly name, a dot and the type name. Only successful lookups are
    /// stored, so a miss is searched again on every call.
    /// </summary>
    private static Dictionary<String, System.Type> _typeToRealTypeMapping = new Dictionary<string, Type>();

    /// <summary>
    /// The single parameter signature a type must offer for CreateInstance to build it.
    /// </summary>
    public static readonly System.Type[] ConstructorParameterTypes = { typeof(MxSerializationInfo) };


    public static System.Guid GetSerializationGuid(System.Type type)
    {
        if (type == null)
        {
            return Guid.Empty;
        }
        else
        {
            var arr = (SerializationGuidAttribute[])type.GetCustomAttributes(typeof(SerializationGuidAttribute), false);
            // Only the first attribute counts; a type without the attribute gets Guid.Empty.
            return arr.Length != 0 ? arr[0].GUID : System.Guid.Empty;
        }
    }

    /// <summary>
    /// Returns the type's own GUID and then its AncestorGuid, leaving out any that are empty. A
    /// null type, or a type without the attribute, gives an empty list.
    /// </summary>
    public static IList<Guid> GetOwnGuids(System.Type type)
    {
        var list = new List<Guid>();

        if (null == type) return list;
        var arr = (SerializationGuidAttribute[])type.GetCustomAttributes(typeof(SerializationGuidAttribute), false);

        if (!arr.Any()) return list;
        var attribute = arr.First();

        if (!attribute.GUID.Equals(Guid.Empty))
        {
            list.Add(attribute.GUID);
        }

        if (!attribute.AncestorGuid.Equals(Guid.Empty))
        {
            list.Add(attribute.AncestorGuid);
        }

        return list;
    }

    public static ICollection<Guid> GetInheritedGuids(System.Type type)
    {
        var list = new LinkedList<Guid>();
        // Walks up the base types, stopping at the first type that contributes no GUIDs. A base
        // class without the attribute therefore ends the chain, even when its own bases have
        // GUIDs.
        while (type != null)
        {
            var types = GetOwnGuids(type);

            if (!types.Any()) break;

            foreach (var i in types)
            {
                list.AddLast(i);
            }

            type = type.BaseType;
        }

        return list;
    }

    public static bool HasSerializationGuid(System.Type type)
    {
        return GetSerializationGuid(type) != Guid.Empty;
    }

    public static int GetSerializationVersion(System.Type type)
    {
        // Unlike the GUID lookups, a null type is not checked here.
        SerializationVersionAttribute[] attributes = (SerializationVersionAttribute[])type.GetCustomAttributes(typeof(SerializationVersionAttribute), false);

        if (attributes.Length == 0)
        {
            throw new Exception("SerializationVersionAttribute is required to get version value of class." + type.ToString());
        }

        var version = attributes[0].Version;

        return version;
    }

    /// <summary>
    /// Returns the type object that represents the specified type name.
    /// The cache is searched first.
    /// If not found, the loaded assemblies with the specified name are searched for the specified type.
    /// </summary>
    /// <param name="typeName">Type name</param>
    /// <param name="assemblyName">Assembly name</param>
    /// <returns>A type object that represents the specified type, or null.</returns>
    public static System.Type FindTypeInAssembly(string typeName, string assemblyName)
    {
        string name = new System.Reflection.AssemblyName(assemblyName).Name;
        if (!name.Equals(assemblyName))
        {
            assemblyName = name;
        }
        var cacheKey = assemblyName + @"." + typeName;
        if (_typeToRealTypeMapping.ContainsKey(cacheKey))
        {
            return _typeToRealTypeMapping[cacheKey];
        }
        var type = (System.Type)null;
        var assemblies = System.AppDomain.CurrentDomain.GetAssemblies();
        foreach (var assembly in assemblies)
        {
            var assemblyNameReflected = new System.Reflection.AssemblyName(assembly.FullName).Name;
            if (assemblyNameReflected.Equals(assemblyName))
            {
                // Keeps searching the other assemblies with the same short name until one of them
                // holds the type.
                type = assembly.GetType(typeName);
                if (type != null)
                {
                    _typeToRealTypeMapping.Add(cacheKey, type);
                    return type;
                }
            }
        }
        return null;
    }

    public static Type FindTypeByGuid(Guid guid)
    {
        // An empty GUID never maps to a type and never triggers loading.
        if (Guid.Empty.Equals(guid))
            return null;

        LoadTypes();

        return _guidToTypeMapping.ContainsKey(guid) ? _guidToTypeMapping[guid] : null;
    }

    /// <summary>
    /// Fills the table mapping class GUID to class type objects marked with <see cref="SerializationGuidAttribute"/>.
    /// </summary>
    /// <remarks>
    /// The first time this method is called, it loads all the types in the selected loaded assemblies inside the application domain. 
    /// <para>In the interest of performance, subsequent calls keep the previous results.</para>
    /// </remarks>
    private static void LoadTypes()
    {

        if (_guidToTypeMapping != null)
        {
            // The assemblies have already been loaded.
            return;
        }
        _guidToTypeMapping = new Dictionary<Guid, System.Type>();

        // Only assemblies that have SerializationAssemblyAttribute are scanned, ordered by their
        // Version compared as text. Because Add throws on a duplicate GUID, the order decides
        // which assembly fails when two of them declare the same GUID.
        var loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies().Where(x => x.GetCustomAttributes(typeof(SerializationAssemblyAttribute), false).Length > 0).OrderBy(x => x.GetCustomAttribute<SerializationAssemblyAttribute>().Version.ToString(), StringComparer.InvariantCultureIgnoreCase).ToArray();
        // An assembly with a type that fails to load still maps the types that loaded, and the
        // scan goes on with the remaining assemblies.
        foreach (Assembly assembly in loadedAssemblies)
        {
            Type[] loadedTypes;
            try
            {
                loadedTypes = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                foreach (System.Exception e in ex.LoaderExceptions)
                {
                    Console.Write(e.Message);
                }
                loadedTypes = ex.Types.Where(t => t != null).ToArray();
            }
            foreach (System.Type type in loadedTypes)
            {
                var guid = GetSerializationGuid(type);
                if (!Guid.Empty.Equals(guid))
                {
                    _guidToTypeMapping.Add(guid, type);
                }
            }
        }
    }

    /// <summary>
    /// Returns the serialized type that corresponds to the specified value
    /// </summary>
    /// <param name="value">Value inspected to determine type.</param>
    /// <returns>Serialized type that corresponds to the speicfied value.</returns>
    public static SerializedType GetSerializedType(object value)
    {
        return value == null ? SerializedType.Null : ToSerializedType(value.GetType());
    }

    public static SerializedType ToSerializedType(System.Type type)
    {
        if (type == typeof(bool))
            return SerializedType.Boolean;
        if (type == typeof(char))
            return SerializedType.Char;
        if (type == typeof(sbyte))
            return SerializedType.Int8;
        if (type == typeof(byte))
            return SerializedType.UInt8;
        if (type == typeof(short))
            return SerializedType.Int16;
        if (type == typeof(ushort))
            return SerializedType.UInt16;
        if (type == typeof(int))
            return SerializedType.Int32;
        if (type == typeof(uint))
            return SerializedType.UInt32;
        if (type == typeof(long))
            return SerializedType.Int64;
        if (type == typeof(ulong))
            return SerializedType.UInt64;
        if (type == typeof(System.Single))
            return SerializedType.Single;
        if (type == typeof(System.Double))
            return SerializedType.Double;
        if (type == typeof(System.DateTime))
            return SerializedType.DateTime;
        if (type == typeof(System.TimeSpan))
            return SerializedType.TimeSpan;
        if (type == typeof(System.Decimal))
            return SerializedType.Decimal;
        if (type == typeof(System.String))
            return SerializedType.String;
        // The check order matters: primitives first, then arrays and enums, then GUID-marked
        // interfaces and IMxSerializable types, and finally framework namespaces as plain objects.
        if (type.IsSubclassOf(typeof(System.Array)))
            return SerializedType.Array;
        if (type.IsEnum)
            return SerializedType.Enum;
        if (type.IsInterface && HasSerializationGuid(type))
            return SerializedType.SerializableGuidObject2;
        if (type.GetInterface(typeof(IMxSerializable).FullName) != null && HasSerializationGuid(type))
            return SerializedType.SerializableGuidObject2;
        // A type in the global namespace has a null Namespace, so StartsWith throws
        // NullReferenceException here and EldedexException is never reached.
        if (type.Namespace.StartsWith(@"System") || type.Namespace.StartsWith(@"Microsoft"))
            return SerializedType.Object;
        throw new BrisaVo.SDK.Exceptions.EldedexException(string.Format("Serialized type unknown for the type {0}", type));
    }

    public static System.Type ToSystemType(SerializedType type)
    {
        switch (type)
        {
            case SerializedType.Array: return typeof(Array);
            case SerializedType.Boolean: return typeof(System.Boolean);
            case SerializedType.Char: return typeof(System.Char);
            case SerializedType.DateTime: return typeof(System.DateTime);
            case SerializedType.Decimal: return typeof(System.Decimal);
            case SerializedType.Double: return typeof(System.Double);
            case SerializedType.Int16: return typeof(System.Int16);
            case SerializedType.UInt16: return typeof(System.UInt16);
            case SerializedType.Int32: return typeof(System.Int32);
            case SerializedType.UInt32: return typeof(System.UInt32);
            case SerializedType.Int64: return typeof(System.Int64);
            case SerializedType.UInt64: return typeof(System.UInt64);
            case SerializedType.UInt8: return typeof(System.Byte);
            case SerializedType.Int8: return typeof(System.SByte);
            case SerializedType.Null: return typeof(object);
            case SerializedType.Object: return typeof(object);
            case SerializedType.Single: return typeof(System.Single);
            case SerializedType.String: return typeof(System.String);
            case SerializedType.TimeSpan: return typeof(System.TimeSpan);
            // Enum has no single system type, so it throws; every code not listed falls back to
            // object.
            case SerializedType.Enum: throw new NotSupportedException("EnumSerializable types are not supported with this method.");
            default: return typeof(object);
        }
    }

    /// <summary>
    /// Create new instance of the givent type by calling its deserialization constructor.
    /// If not constructor with a parameter of type <see cref="MxSerializationInfo"/> is present, an exception will be thrown.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="serializationInfo">Serialization data.</param>
    /// <returns>Instance of the class</returns>
    public static object CreateInstance(System.Type type, MxSerializationInfo serializationInfo)
    {
        // The constructor may be non-public. Its only parameter must be exactly
        // MxSerializationInfo.
        var constructorInfo = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, ConstructorParameterTypes, null);

        var typeInstance = (object)null;

        if (constructorInfo != null)
        {
            try
            {
                var parameters = new object[] { serializationInfo };
                typeInstance = constructorInfo.Invoke(parameters);
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                // Rethrows the exception raised inside the constructor itself, without the
                // reflection wrapper.
                throw ex.InnerException;
            }
            catch (System.MemberAccessException)
            {
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }
        else
        {
            throw new ArgumentException("Cannot call non existent deserialization constructor for type " + type + ".");
        }

        return typeInstance;
    }

    /// <summary>
    /// Returns a string value representing a serialized type.
    /// </summary>
    /// <param name="type">Binary serialization type.</param>
    /// <returns>String that represents the value.</returns>
    public static string GetSerializedTypeName(SerializedType type)
    {

        // These names must remain the exact inverse of ParseSerializedType, or written values will
        // no longer read back.
        switch (type)
        {
            case SerializedType.Null: return "null";
            case SerializedType.EndObject: return "endobject";
            case SerializedType.Object: return "object";
            case SerializedType.SerializableGuidObject: return "guidobject";
            case SerializedType.SerializableGuidObject2: return "guidobject2";
            case SerializedType.Boolean: return "bool";
            case SerializedType.Char: return "char";
            case SerializedType.DateTime: return "timestamp";
            case SerializedType.TimeSpan: return "timespan";
            case SerializedType.Decimal: return "decimal";
            case SerializedType.Double: return "double";
            case SerializedType.Single: return "float";
            case SerializedType.Int8: return "int8";
            case SerializedType.UInt8: return "uint8";
            case SerializedType.Int16: return "int16";
            case SerializedType.UInt16: return "uint16";
            case SerializedType.Int32: return "int32";
            case SerializedType.UInt32: return "uint32";
            case SerializedType.Int64: return "int64";
            case SerializedType.UInt64: return "uint64";
            case SerializedType.String: return "string";
            case SerializedType.Enum: return "enum";
            case SerializedType.Array: return "list";
            default: throw new System.Exception("Serialized type unknown.");
        }
    }

    /// <summary>
    /// Parse an XML value to the corresponding serialized type.
    /// </summary>
    /// <param name="type">String with type.</param>
    /// <returns>Serialized type.</returns>
    public static SerializedType ParseSerializedType(string type)
    {
        // Matching is case-sensitive and must mirror GetSerializedTypeName.
        switch (type)
        {
            case "null": return SerializedType.Null;
            case "endobject": return SerializedType.EndObject;
            case "object": return SerializedType.Object;
            case "guidobject": return SerializedType.SerializableGuidObject;
            case "guidobject2": return SerializedType.SerializableGuidObject2;
            case "bool": return SerializedType.Boolean;
            case "char": return SerializedType.Char;
            case "timestamp": return SerializedType.DateTime;
            case "timespan": return SerializedType.TimeSpan;
            case "decimal": return SerializedType.Decimal;
            case "double": return SerializedType.Double;
            case "float": return SerializedType.Single;
            case "int8": return SerializedType.Int8;
            case "uint8": return SerializedType.UInt8;
            case "int16": return SerializedType.Int16;
            case "uint16": return SerializedType.UInt16;
            case "int32": return SerializedType.Int32;
            case "uint32": return SerializedType.UInt32;
            case "int64": return SerializedType.Int64;
            case "uint64": return SerializedType.UInt64;
            case "string": return SerializedType.String;
            case "enum": return SerializedType.Enum;
            case "list": return SerializedType.Array;
            default: throw new System.Exception("Serialized type unknown.");
        }
    }
}
