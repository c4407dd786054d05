/*
 * Turns an exception into the message shown in developer mode. Aggregate wrappers are unwrapped
 * first, known user-facing types give their own messages, and anything else gives the full
 * exception text.
 */
using BrisaVo.SDK.Exceptions;
using BrisaVo.Core.Localization;
using System;
using System.ComponentModel;
using System.Net.Sockets;

namespace BrisaVo.Core.Tools
{
    public class DevExceptionTranslator : IExceptionTranslator
    {
        public DevExceptionTranslator()
        {
        }

        public string Translate(Exception e)
        {
            if (e == null)
            {
                // A null result lets ErrorDialog.FormatMessage fall back to the caller's message.
                return null;
            }

            // Follows InnerException through nested AggregateExceptions; only the first inner
            // exception of each is kept.
            while (e is AggregateException && e.InnerException != null)
            {
                e = e.InnerException;
            }

            if (e is WarningException || e is UserException)
            {
                return e.Message;
            }

            if (e is EldedexException eldedexEx && eldedexEx.UserMessage != null)
            {
                return eldedexEx.UserMessage.ToString();
            }

            if (e is OutOfMemoryEldedexException)
            {
                return Message.EldedexReachedTheMemoryLimit;
            }

            if (e is SocketException)
            {
                return Message.IssueWithDeviceConnection;
            }
            // The full ToString output includes the type and stack trace.
            return e.ToString();
        }
    }
}
