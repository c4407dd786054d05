namespace BrisaVo.SDK.Tools.Logs
{
    /// <summary>
    /// Receives log records.
    /// </summary>
    internal interface ILogger
    {
        void Log(ILogRecord logRecord);
    }
}
