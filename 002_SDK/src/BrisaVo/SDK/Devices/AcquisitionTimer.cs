/*
 * Internal timer contract to reset, start and stop, and to read elapsed milliseconds.
 */
namespace BrisaVo.SDK.Devices
{
    internal interface AcquisitionTimer
    {
        void Reset();
        void Start();
        void Stop();
        long ElapsedMilliseconds { get; }
    }
}
