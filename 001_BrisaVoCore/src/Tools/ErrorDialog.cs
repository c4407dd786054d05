/*
 * Shows errors and warnings to the user in message boxes and logs the exceptions. The message text
 * comes from an exception translator: the developer one when DevMode is on, otherwise the user
 * one.
 */
using BrisaVo.Core.Configs;
using BrisaVo.SDK.Exceptions;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using BrisaVo.SDK.Tools.Logs;

namespace BrisaVo.Core.Tools
{
    internal class ErrorDialog : IErrorDialog
    {
        private readonly ILogger _logger;
        private readonly IExceptionTranslator _exceptionTranslator;

        public ErrorDialog(ILogger logger)
        {
            _logger = logger;
            // The user translator is the default and is replaced only in developer mode.
            _exceptionTranslator = new UserExceptionTranslator();
            if (EldedexConfig.App.DevMode)
            {
                _exceptionTranslator = new DevExceptionTranslator();
            }
        }

        public string FormatMessage(Exception ex, string message = null)
        {
            // Fallback order is translated text, then the caller's message, then a generic
            // localized error. The developer translator returns text for any non-null exception,
            // so in that mode the caller's message is used only when ex is null.
            string formatted = _exceptionTranslator.Translate(ex) ?? message ?? Localization.Lang.Error.UnexpectedError;
            return formatted;
        }

        public void Show(Task task)
        {
            // Only a faulted task with an exception is reported; that exception is an
            // AggregateException, which the developer translator unwraps.
            if (task.IsFaulted && task.Exception != null)
            {
                Error(task.Exception);
            }
        }
        
        public void Error(Exception ex)
        {
            Error(ex, null);
        }

        public void Error(Exception ex, string message)
        {
            // Logging happens before the modal box, so the error is recorded even while the dialog
            // is still open.
            _logger.Error(ex);
            string formatted = FormatMessage(ex, message);
            MessageBox.Show(formatted, Localization.Lang.Error.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Shows the text as given and writes nothing to the log.
        /// </summary>
        public void Warning(string message)
        {
            MessageBox.Show(message,
                Localization.Lang.Warning.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void Warning(Exception ex, string message)
        {
            // Logged at error level even though the box shown is a warning.
            _logger.Error(ex);
            string formatted = FormatMessage(ex, message);
            MessageBox.Show(formatted,
                Localization.Lang.Warning.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void Error(string message)
        {
            _logger.Error(message);
            MessageBox.Show(message, Localization.Lang.Error.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
