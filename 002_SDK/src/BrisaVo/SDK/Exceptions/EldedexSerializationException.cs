/*
 * Serialization failure with code E1000, built from a message only.
 */
namespace BrisaVo.SDK.Exceptions
{
    public class EldedexSerializationException : EldedexException
    {
        public EldedexSerializationException(string msg) : base(msg)
        {}
    }
}
