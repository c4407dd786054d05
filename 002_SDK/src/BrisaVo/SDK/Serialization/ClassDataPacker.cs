namespace BrisaVo.SDK.Serialization
{
    using System.IO;
    using System;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Reflection;

    class ClassDataPacker : ADataPacker
    {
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
            var obj = formatter.Deserialize(mObjectStream);
            return obj;
        }

        protected override void ReadOptionalHeader()
        {
            string typeName = ReadString();
            string assemblyName = ReadString();
            mObjType = SerializationUtils.FindType(typeName, assemblyName);
        }
    }
}
