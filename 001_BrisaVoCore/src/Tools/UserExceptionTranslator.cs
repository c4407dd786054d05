/*
 * Turns an exception into a message for the user. It first unwraps AggregateException layers.
 * Warning and user exceptions pass their own message through. Otherwise an EldedexException's
 * UserMessage is used, then fixed texts for memory and socket errors, and a generic unknown-error
 * text for anything else. A null exception gives null.
 */
using System;
using System.ComponentModel;
using System.Net.Sockets;
using BrisaVo.SDK.Exceptions;
using BrisaVo.Core.Localization;

namespace BrisaVo.Core.Tools
{
    public class UserExceptionTranslator : IExceptionTranslator
    {
        #region Public methods

        public string Translate(Exception e)
        {
            if (e != null)
            {
                // Follows InnerException, which is the first inner exception, until it reaches a
                // non-aggregate exception or an aggregate with no inner one.
                while (e is AggregateException && e.InnerException != null)
                    e = e.InnerException;

                if (e is WarningException ||
                    e is UserException)
                {
                    return e.Message;
                }

                var eldedexException = e as EldedexException;
                if (eldedexException?.UserMessage != null)
                {
                    return eldedexException.UserMessage.ToString();
                }

                // Reached only when the exception has no EldedexException UserMessage, which takes
                // precedence.
                if (e is OutOfMemoryEldedexException)
                {
                    return Message.EldedexReachedTheMemoryLimit;
                }

                if (e is SocketException)
                {
                    return Message.IssueWithDeviceConnection;
                }

                return Message.UnknownError;
            }

            return null;
        }

        #endregion
    }
}
