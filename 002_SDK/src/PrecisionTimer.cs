/*
 * Exposes Stopwatch through AcquisitionTimer by explicit interface members that forward to the
 * base class. The Stopwatch members also stay directly callable.
 */
using System.Diagnostics;
using BrisaVo.SDK.Devices;

internal sealed class PrecisionTimer : Stopwatch, AcquisitionTimer
{
    public PrecisionTimer()
    {
    }

    void AcquisitionTimer.Reset()
    {
        base.Reset();
    }

    void AcquisitionTimer.Start()
    {
        base.Start();
    }

    void AcquisitionTimer.Stop()
    {
        base.Stop();
    }

    long AcquisitionTimer.ElapsedMilliseconds
    {
        get
        {
            return base.ElapsedMilliseconds;
        }
    }
}
