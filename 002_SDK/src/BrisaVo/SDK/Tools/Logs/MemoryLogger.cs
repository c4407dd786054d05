/*
 * Keeps each logged record in an in-memory list, in arrival order, with no filtering.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace BrisaVo.SDK.Tools.Logs
{
    internal class MemoryLogger : ILogger
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly List<ILogRecord> _logs = new List<ILogRecord>();

        public MemoryLogger()
        {
        }

        /// <summary>
        /// This is the list itself, not a copy, so callers see later records and can modify it.
        /// </summary>
        public List<ILogRecord> Logs
        {
            get { return _logs; }
        }

        #region ILogger Members

        public void Log(ILogRecord logRecord)
        {
            Logs.Add(logRecord);
        }

        #endregion
    }
}
