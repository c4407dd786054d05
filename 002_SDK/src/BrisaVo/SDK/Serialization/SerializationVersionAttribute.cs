using System;

namespace BrisaVo.SDK.Serialization
{
    /// <summary>
    /// The class version written with each serialized object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
    public sealed class SerializationVersionAttribute : Attribute
    {
        public SerializationVersionAttribute(int version)
        {
            this.Version = version;
        }

        public int Version { get; }
    }
}
