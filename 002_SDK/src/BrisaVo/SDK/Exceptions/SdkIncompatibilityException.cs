/*
 * A EldedexException with code E1000, built from a message only.
 */
namespace BrisaVo.SDK.Exceptions
{
    public class SdkIncompatibilityException : EldedexException
    {
        public SdkIncompatibilityException(string message) : base(message)
        {
        }
    }
}
