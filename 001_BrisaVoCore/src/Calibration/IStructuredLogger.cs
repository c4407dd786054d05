namespace BrisaVo.Core.Calibration
{
    /// <summary>
    /// Log of a calibration job in three levels: a step, a detail of the step and a detail of the
    /// detail.
    /// </summary>
    public interface IStructuredLogger
    {
        void Log(string message);

        void SubLog(string message);

        void SubSubLog(string message);
    }
}
