/*
 * Packs general objects with BinaryFormatter. The optional header stores the type's full name and
 * its assembly's simple name; on reading, that header is resolved to mObjType before ReadContent
 * runs. A binder then limits every type BinaryFormatter asks for to the resolved type's assembly,
 * and the root result must be an instance of mObjType or a SerializationException is thrown.
 */
namespace BrisaVo.SDK.Serialization
{
    using System.IO;
    using System;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Reflection;

    class ClassDataPacker : ADataPacker
    {
        /// <summary>
        /// Set by ReadOptionalHeader and used by ReadContent, so UnPack's order of calls matters.
        /// </summary>
        protected Type mObjType;

        protected SerializedType mTypeID;

        internal ClassDataPacker(Stream objectStream, SerializedType typeID)
            : base(objectStream)
        {
            mTypeID = typeID;
        }

        protected override void WriteContent(object obj)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(mObjectStream, obj);
        }

        protected override void WriteOptionalHeader(object obj)
        {
            Type type = obj.GetType();
            WriteString(type.FullName);
            WriteString(new AssemblyName(type.Assembly.FullName).Name);
        }
        
        protected override object ReadContent()
        {
            BinaryFormatter formatter = new BinaryFormatter();
            // If mObjType is null, BindToType throws for every type and nothing is deserialized.
            formatter.Binder = new HeaderTypeBinder(mObjType);
            var obj = formatter.Deserialize(mObjectStream);
            // A null result passes; any non-null result must be assignable to the header type.
            if (obj != null && !mObjType.IsInstanceOfType(obj))
                throw new SerializationException("Unexpected type: " + obj.GetType().FullName);
            return obj;
        }

        protected override void ReadOptionalHeader()
        {
            string typeName = ReadString();
            string assemblyName = ReadString();
            mObjType = SerializationUtils.FindType(typeName, assemblyName);
        }

        private sealed class HeaderTypeBinder : SerializationBinder
        {
            private readonly Type mAllowedType;

            internal HeaderTypeBinder(Type allowedType)
            {
                mAllowedType = allowedType;
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = null;
                // Only the assemblies' simple names are compared, so a different version of the
                // same assembly matches; the type is then looked up inside the allowed type's
                // assembly.
                if (mAllowedType != null &&
                    new AssemblyName(assemblyName).Name == mAllowedType.Assembly.GetName().Name)
                    type = mAllowedType.Assembly.GetType(typeName);
                if (type == null)
                    throw new SerializationException("Type not permitted: " + typeName);
                return type;
            }
        }
    }
}
