using System;

namespace BrisaVo.SDK.Serialization
{
    /// <summary>
    /// The identity under which a type is written to and found again in a binary stream.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface, Inherited = false)]
    public sealed class SerializationGuidAttribute : Attribute
    {
        public SerializationGuidAttribute(string guid)
        {
            this.GUID = new Guid(guid);
        }

        public Guid GUID { get; }
    }
}
