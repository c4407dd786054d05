/*
 * Wraps the message as a UserMessage, which also becomes Message.
 */
namespace BrisaVo.SDK.Exceptions
{
    public class UserException : EldedexException
    {
        public UserException(string message) : base(new UserMessage(message))
        {}
    }
}
