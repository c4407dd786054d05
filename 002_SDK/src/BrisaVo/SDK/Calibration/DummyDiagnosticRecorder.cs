/*
 * Implements the diagnostic recorder with three Set overloads that each ignore their arguments and
 * keep no state.
 */
namespace BrisaVo.SDK.Calibration
{
    /// <summary>
    /// Records nothing.
    /// </summary>
    internal class DummyDiagnosticRecorder : IDiagnosticRecorder
    {
        public void Set(string name, string value)
        {
        }

        public void Set(string name, int value)
        {
        }

        public void Set(string name)
        {
        }
    }
}
