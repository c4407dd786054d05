/*
 * Extension methods that inspect any Exception for SDK error codes, user-facing text and
 * port-opening failures, unwrapping AggregateException recursively.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using BrisaVo.SDK.Exceptions;

namespace BrisaVo.SDK.Extensions
{
    public static class ExceptionExtension
    {
        /// <summary>
        /// A EldedexException counts only when its code is the COM-port one. Other exceptions are
        /// matched on their message words, which may depend on the system language.
        /// </summary>
        public static bool IsComPort(this Exception ex)
        {
            if (ex is EldedexException myEx)
            {
                return myEx.ErrorCode == ErrorCode.E2003_CONNECT_TO_COM_PORT;
            }

            if (!(ex is IOException) && !(ex is UnauthorizedAccessException))
                return false;

            // Lower-cased so the match ignores case; both words must occur, e.g. "The port is
            // already open." matches.
            string msg = ex.Message.ToLower();
            return msg.Contains("port") && msg.Contains("open");
        }

        public static string GetUserMessage(this Exception ex)
        {
            if (ex is AggregateException ae)
            {
                // Each inner message, recursed so nested aggregates flatten, is added on its own
                // line; Trim drops the leading newline, and inner exceptions without user text
                // leave empty lines that Trim removes only at the ends.
                string message = string.Empty;
                foreach (Exception exception in ae.InnerExceptions)
                    message += Environment.NewLine + exception.GetUserMessage();

                return message.Trim();
            }

            if (ex is WarningException)
                return ex.Message;

            // Null for non-SDK exceptions and for SDK exceptions without a user message.
            return (ex as EldedexException)?.UserMessage?.ToString();
        }

        public static bool HasErrorCode(this Exception ex, ErrorCode code)
        {
            if (ex is AggregateException ae)
                return ae.InnerExceptions.Any(e => e.HasErrorCode(code));

            // A non-SDK exception yields null, which never equals code, so false.
            return (ex as EldedexException)?.ErrorCode == code;
        }
    }
}
