namespace BrisaVo.SDK.Exceptions
{
    /// <summary>
    /// This is a EldedexException raised for device-side failures, with an error code and a message the
    /// user sees.
    /// </summary>
    public class DeviceErrorException : EldedexException
    {
        public DeviceErrorException(ErrorCode code, string message) : base(code, message)
        {
        }

        public DeviceErrorException(UserMessage userMessage) : this(userMessage, null)
        {
        }

        public DeviceErrorException(ErrorCode code, UserMessage userMessage) : base(code, userMessage, null)
        {
        }

        public DeviceErrorException(ErrorCode code, UserMessage userMessage, string message) : base(code, userMessage, message)
        {
        }

        public DeviceErrorException(UserMessage userMessage, string message) : base(userMessage, message)
        {
        }
    }
}
