/*
 * Static helpers that log a problem and then show it in a modal message box. Exception text comes
 * from getMessage, which unwraps aggregate exceptions and picks a user-facing message.
 * FormatMessage falls back first to the caller's text and then to the generic localized error.
 * Show(Task) forwards only the exceptions of faulted tasks.
 */
using System;
using System.ComponentModel;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;
using BrisaVo.Core.Localization;
using BrisaVo.SDK;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Extensions;
using BrisaVo.SDK.Tools;

namespace BrisaVo.Core
{
    public class ErrorDialog
    {
        public static string FormatMessage(Exception exception, string humanMessage = null)
        {
            // humanMessage is used only when getMessage returns null; a message derived from the
            // exception always wins.
            var message = getMessage(exception) ?? (humanMessage ?? Lang.Error.UnexpectedError);
            return message;
        }

        public static void Show(Task task)
        {
            // Tasks that are not faulted show nothing. The task's AggregateException is unwrapped
            // later by getMessage.
            if (task.IsFaulted && (task.Exception != null))
            { 
                Show(task.Exception);
            }
        }

		public static void Show(Exception exception, string humanMessage = null)
		{
            // Logging happens before the dialog, which blocks until the user dismisses it.
            Logger.Error(exception);

            var message = FormatMessage(exception, humanMessage);
            
            MessageBox.Show(message, Global.ProgramName, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

        public static void Warning(string message, bool skipLogging = false)
        {
            if (!skipLogging)
            {
                Logger.Warning(message);
            }

            MessageBox.Show(message, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void Error(string message)
        {
            Logger.Warning(message);

            MessageBox.Show(message, Global.ProgramName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private static string getMessage(Exception exception)
        {
            if (exception == null)
            {
                return null;
            }

            // Only the first inner exception is followed at each level. For example,
            // Aggregate(Aggregate(SocketException)) becomes the SocketException, and any other
            // inner faults are not reported.
            while ((exception is AggregateException) && (exception.InnerException != null))
            {
                exception = exception.InnerException;
            }

			if (exception is WarningException || exception is UserException)
			{
				return exception.Message;
			}

		    var eldedexException = exception as EldedexException;
		    if (eldedexException?.UserMessage != null)
		    {
		        return eldedexException.UserMessage.ToString();
		    }


            // In dev mode the full exception text, stack trace included, takes precedence over the
            // friendly memory and socket messages below.
            if (Config.App.DevMode)
            {
                return exception.ToString();
            }

                
            if (exception is OutOfMemoryEldedexException)
            {
                return Lang.Message.EldedexReachedTheMemoryLimit;
            }

            if (exception is SocketException)
            {
                return Lang.Message.IssueWithDeviceConnection;
            }

            // Null lets FormatMessage fall back to humanMessage or the generic error.
            return null;
        }
    }
}
