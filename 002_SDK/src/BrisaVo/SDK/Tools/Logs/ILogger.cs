/*
 * Public logging sink contract that takes one ILogRecord at a time.
 */
namespace BrisaVo.SDK.Tools.Logs
{
    public interface ILogger
    {
        void Log(ILogRecord logRecord);
    }
}
