/*
 * Internal contract that records named diagnostics with a string value, an int value or no value.
 */
namespace BrisaVo.SDK
{
    internal interface IDiagnosticRecorder
    {
        void Set(string name, string value);

        void Set(string name, int value);
        void Set(string name);
    }
}
