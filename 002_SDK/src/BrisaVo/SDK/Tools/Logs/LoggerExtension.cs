/*
 * Extension methods that turn a message, an exception, or both into a LogRecord with a fixed
 * severity and pass it to the given logger's Log method. Each overload fills the part it lacks
 * with null.
 */
using System;

namespace BrisaVo.SDK.Tools.Logs
{
    /// <summary>
    /// Writes a message or an exception to one log, in the severities of the static Logger.
    /// </summary>
    internal static class LoggerExtension
    {
        public static void Debug(this ILogger logger, string message)
        {
            Log(logger, LogSeverity.Debug, null, message);
        }

        public static void Error(this ILogger logger, Exception ex)
        {
            Log(logger, LogSeverity.Error, ex, null);
        }

        public static void Error(this ILogger logger, string message)
        {
            Log(logger, LogSeverity.Error, null, message);
        }

        public static void Error(this ILogger logger, Exception ex, string message)
        {
            Log(logger, LogSeverity.Error, ex, message);
        }

        /// <summary>
        /// Builds one record per call. A null logger throws NullReferenceException here, because
        /// nothing checks it before logger.Log is called.
        /// </summary>
        private static void Log(ILogger logger, LogSeverity severity, Exception exception, string message)
        {
            logger.Log(new LogRecord
            {
                Severity = severity,
                Exception = exception,
                Message = message
            });
        }
    }
}
