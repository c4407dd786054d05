/*
 * EldedexException with code E1000; the parameterless form uses a fixed serial-port message.
 */
namespace BrisaVo.SDK.Exceptions
{
    public class UnexpectedDeviceResponseException : EldedexException
    {
        public UnexpectedDeviceResponseException():this("Unexpected serial port data.")
        {
        }

        public UnexpectedDeviceResponseException(string msg) : base(msg)
        {}
    }
}
