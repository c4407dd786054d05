/*
 * Carries one log entry as mutable data; Logger fills it, and either Exception or Message may be
 * null.
 */
using System;
using BrisaVo.SDK.Tools.Logs;
using System.Diagnostics;

namespace BrisaVo.SDK.Tools.Logs
{
    class LogRecord : ILogRecord
    {
        /// <summary>
        /// Hiding the backing fields keeps the debugger view to the three properties.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private LogSeverity severity;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Exception exception;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string message;

        public LogSeverity Severity { get => severity; set => severity = value; }
        public Exception Exception { get => exception; set => exception = value; }
        public string Message { get => message; set => message = value; }
    }
}
