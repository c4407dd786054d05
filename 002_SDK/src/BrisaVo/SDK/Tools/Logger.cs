/*
 * Fans log messages out from a static class: each call packs severity, exception and message into
 * a LogRecord and hands it to every registered ILogger on a thread-pool task. Callers return
 * before any logger runs, so records may arrive out of order. An exception thrown by a logger
 * stays inside its task instead of reaching the caller. Trace does nothing.
 */
using BrisaVo.SDK.Tools.Logs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace BrisaVo.SDK.Tools
{
    static class Logger
    {
        static readonly List<ILogger> Loggers = new List<ILogger>();

        public static TrackPoint P1 = new TrackPoint();
        public static TrackPoint P2 = new TrackPoint();
        public static TrackPoint P3 = new TrackPoint();
        public static TrackPoint P4 = new TrackPoint();
        public static TrackPoint P5 = new TrackPoint();
        public static TrackPoint P6 = new TrackPoint();
        public static TrackPoint P7 = new TrackPoint();

        public static void AddLogger(ILogger logger)
        {
            Loggers.Add(logger);
        }

        public static void Error(Exception ex)
        {
            // Only this single-argument overload downgrades WarningException and UserException to
            // Warning; Error(ex, message) always logs at Error.
            if (ex is WarningException || ex is Exceptions.UserException)
                Log(LogSeverity.Warning, ex, null);
            else
                Log(LogSeverity.Error, ex, null);
        }

        public static void Error(string message)
        {
            Log(LogSeverity.Error, null, message);
        }

        public static void Error(Exception ex, string message)
        {
            Log(LogSeverity.Error, ex, message);
        }

        public static void Debug(string message)
        {
            Log(LogSeverity.Debug, null, message);
        }

        public static void Warning(string message)
        {
            Log(LogSeverity.Warning, null, message);
        }

        public static void Warning(Exception ex, string message)
        {
            Log(LogSeverity.Warning, ex, message);
        }

        private static void Log(LogSeverity severity, Exception exception, string message)
        {
            // Fire and forget: the task is neither awaited nor kept.
            Task.Run(() => LogUnsafe(severity, exception, message));
        }

        private static void LogUnsafe(LogSeverity severity, Exception exception, string message)
        {
            var record = new LogRecord
            {
                Severity = severity,
                Exception = exception,
                Message = message
            };

            // The list is read when the task runs, not when Log was called, so a logger added or
            // removed in between changes who receives the record.
            foreach (var logger in Loggers)
            {
                logger.Log(record);
            }
        }

        public static void RemoveLogger(ILogger logger)
        {
            Loggers.Remove(logger);
        }

        public static void Trace(string message)
        {
        }
    }
}
