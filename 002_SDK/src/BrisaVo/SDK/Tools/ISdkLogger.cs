using System;

namespace BrisaVo.SDK.Tools
{
    /// <summary>
    /// Receives the SDK's warnings and errors; the exception may be null.
    /// </summary>
    public interface ISdkLogger
    {
        void Warning(Exception exception, string message);

        void Error(Exception exception, string message);
    }
}
