using System.Collections.Generic;
using BrisaVo.SDK;

namespace BrisaVo.Core.DebugInfoProviders
{
    /// <summary>
    /// Keeps the diagnostic values an SDK component reports, in the order reported.
    /// </summary>
    internal class DiagnosticRecorder : IDiagnosticRecorder
    {
        public DiagnosticRecorder()
        {
            Records = new List<KeyValuePair<string, string>>();
        }

        public List<KeyValuePair<string, string>> Records { get; }

        public void Set(string name, string value)
        {
            Records.Add(new KeyValuePair<string, string>(name, value));
        }

        public void Set(string name, int value)
        {
            Set(name, value.ToString());
        }

        /// <summary>
        /// A name without a value, such as the heading of the values that follow.
        /// </summary>
        public void Set(string name)
        {
            Set(name, string.Empty);
        }
    }
}
