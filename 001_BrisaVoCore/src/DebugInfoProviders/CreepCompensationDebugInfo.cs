/*
 * Plain holder for a mode string and a list of key/value log entries. The backing fields are
 * hidden from the debugger, so only the two properties show there.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace BrisaVo.Core.DebugInfoProviders
{
    internal class CreepCompensationDebugInfo
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private string _mode;

        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private List<KeyValuePair<string, string>> _log;

        public CreepCompensationDebugInfo()
        {
        }

        public string Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        /// <summary>
        /// Log stays null until assigned; the constructor creates no list.
        /// </summary>
        public List<KeyValuePair<string, string>> Log
        {
            get { return _log; }
            set { _log = value; }
        }
    }
}
