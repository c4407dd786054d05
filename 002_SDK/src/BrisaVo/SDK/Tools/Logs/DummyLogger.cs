/*
 * An ILogger that discards every record it receives.
 */
using BrisaVo.SDK.Tools.Logs;

namespace BrisaVo.SDK.Tools.Logs
{
    class DummyLogger : ILogger
    {
        public void Log(ILogRecord record)
        {
        }
    }
}
