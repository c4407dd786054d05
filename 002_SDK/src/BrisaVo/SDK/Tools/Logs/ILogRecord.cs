/*
 * Public log entry carrying its severity, an Exception and a message text.
 */
using System;

namespace BrisaVo.SDK.Tools.Logs
{
    public interface ILogRecord
    {
        LogSeverity Severity { get; }

        Exception Exception { get; }

        string Message { get; }
    }
}
