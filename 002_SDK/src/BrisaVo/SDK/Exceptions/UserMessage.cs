/*
 * Holds the text shown to a user; a null text is replaced by a fixed default, so Message and
 * ToString never return null. The factory methods put the device IP address into preset texts.
 */
using System.Diagnostics;
using System.Net;

namespace BrisaVo.SDK.Exceptions
{
	public class UserMessage
	{
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string message;

        public UserMessage(string message)
        {
            this.message = message ?? "Error occoured";
        }

        /// <summary>
        /// Uses the code's enum name as the text.
        /// </summary>
        public UserMessage(ErrorCode code) : this(code.ToString())
        {
        }

		public string Message => this.message;

        public static UserMessage RebootDevice(IPAddress ipAddress)
		{
			UserMessage result = new UserMessage($"Critical error, please reboot device {ipAddress}.");

			return result;
		}

		public static UserMessage IncorrectDeviceSettings(IPAddress ipAddress)
		{
			UserMessage result = new UserMessage($@"Can't load device settings. {ipAddress}");

			return result;
		}

		public override string ToString()
		{
			string result = this.Message??string.Empty;

			return result;
		}
	}
}
