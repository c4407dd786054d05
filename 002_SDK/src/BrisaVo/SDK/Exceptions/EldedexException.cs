/*
 * Base SDK exception that adds an error code, a sequential id and an optional user-facing message
 * to a standard Exception. Every constructor ends in one of the two that take an ErrorCode, so
 * each instance gets a code (E1000 when none is given) and the next id from a shared static
 * counter. Constructors taking a UserMessage store it after the chain has set the technical
 * message, which falls back to the user text when none is passed.
 */
using System;
using System.Diagnostics;

namespace BrisaVo.SDK.Exceptions
{
    public class EldedexException : Exception
    {
        /// <summary>
        /// Shared counter behind Id; the first exception created gets 1, the next 2.
        /// </summary>
        private static int num;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int _id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ErrorCode _errCode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private UserMessage _userMessage;

        public EldedexException(string message) : this(message, (Exception)null)
        {
        }

        /// <summary>
        /// The code's enum name becomes the message, e.g. ErrorCode.E1000 gives "E1000".
        /// </summary>
        public EldedexException(ErrorCode code) : base(code.ToString())
        {
            this._errCode = code;
            this._id = ++EldedexException.num;
        }

        public EldedexException(ErrorCode code, string message, Exception exception) : base(message, exception)
        {
            this._errCode = code;
            this._id = ++EldedexException.num;
        }

        public EldedexException(ErrorCode code, string message) : this(code, message, (Exception)null)
        {
        }

        public EldedexException(string message, Exception exception) : this(ErrorCode.E1000, message, exception)
        {
        }

        public EldedexException(UserMessage message) : this(message.Message)
        {
            this.UserMessage = message;
        }

        public EldedexException(UserMessage userMessage, Exception exception): this(userMessage.Message, exception)
        {
            this.UserMessage = userMessage;
        }

        /// <summary>
        /// The technical message falls back to the user text when message is null.
        /// </summary>
        public EldedexException(UserMessage userMessage, string message): this(message ?? userMessage.Message)
        {
            this.UserMessage = userMessage;
        }

        public EldedexException(ErrorCode code, UserMessage userMessage, string message): this(code, message ?? userMessage.Message)
        {
            this.UserMessage = userMessage;
        }

        public int Id => this._id;

        public ErrorCode ErrorCode => this._errCode;

        public UserMessage UserMessage
        {
            get
            {
                return this._userMessage;
            }

            set
            {
                this._userMessage = value;
            }
        }

        /// <summary>
        /// Prefers the user text; without a user message it returns Message.
        /// </summary>
        public string GetMessage()
        {
            return this.UserMessage == null ? Message : this.UserMessage.ToString();
        }

        public override string ToString()
        {
            // E.g. id 3, code E1000 and user text "Disk full" equal to Message, with no inner
            // exception, give "#3 - (E1000) User: 'Disk full' - "; a differing Message is
            // appended, and with an inner exception base.ToString() adds the type, inner exception
            // and stack trace.
            string result = $"#{Id} - ({ErrorCode}) ";

            if (this.UserMessage != null)
            {
                result += $"User: '{UserMessage}' - ";
            }

            if (InnerException == null)
            {
                if (this.UserMessage?.Message == Message)
                {
                    return result;
                }
                else
                {
                    return result + "Message: " + Message;
                }
            }

            return result + "Message: " + base.ToString();
        }

        /// <summary>
        /// Returned as Exception so callers can write throw EldedexException.User(...); the user
        /// text also becomes Message and the code is E1000.
        /// </summary>
        public static Exception User(string message)
        {
            Exception result = new EldedexException(new UserMessage(message));

            return result;
        }

        public static Exception User(string userMessage, string devMessage)
        {
            Exception result = new EldedexException(new UserMessage(userMessage), devMessage);

            return result;
        }
    }
}
