/*
 * Log severity levels None, Error, Warning and Debug, in declared order.
 */
namespace BrisaVo.SDK.Tools
{
    public enum LogSeverity
    {
        None,

        Error,

        Warning,

        Debug,
    }
}
