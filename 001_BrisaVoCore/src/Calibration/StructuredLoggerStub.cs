namespace BrisaVo.Core.Calibration
{
    /// <summary>
    /// Logger for callers that keep no log: every message is dropped.
    /// </summary>
    public class StructuredLoggerStub : IStructuredLogger
    {
        private StructuredLoggerStub()
        {
        }

        public static IStructuredLogger Create()
        {
            return new StructuredLoggerStub();
        }

        public void Log(string message)
        {
        }

        public void SubLog(string message)
        {
        }

        public void SubSubLog(string message)
        {
        }
    }
}
