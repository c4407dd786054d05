/*
 * Divides each reading by a correction factor that depends on how long readings have stayed above
 * a threshold. CalculateScaleFactor first lets UpdateWindow record threshold crossings in the
 * shared TimeWindow, then asks GetCurrentFactor, which reuses the cached factor until the model's
 * refresh interval has passed. That order matters, because the factor read for a timestamp must
 * see the window already updated for it.
 */
using System;

internal sealed class AdaptiveFactorTracker
{
    public AdaptiveFactorTracker(CorrectionCurve a, ushort b, DefaultCreepModel e)
    {
        this.curve = a;
        this.threshold = b;
        this.model = e;
        this.window = new TimeWindow();
        this.lastUpdate = DateTime.MinValue;
    }

    public double CalculateScaleFactor(DateTime a, float b)
    {
        this.UpdateWindow(a, b);
        double num = this.GetCurrentFactor(a);
        // With b = 50 and a factor of 1.25 the result is 40; with the factor 1.0 the reading
        // passes through unchanged.
        return b / num;
    }

    private double GetCurrentFactor(DateTime a)
    {
        // Within the refresh interval since the last recompute, the cached factor is returned and
        // lastUpdate is left alone.
        bool flag = DateTimeExtensions.SecondsBetween(a, this.lastUpdate) <= this.model.GetRefreshIntervalSeconds();
        double result;
        if (flag)
        {
            result = this.currentFactor;
        }
        else
        {
            this.lastUpdate = a;
            // CreatedAt later than Deadline marks an active stretch, which is evaluated on the
            // curve at the seconds since LastAccess; otherwise no correction applies.
            bool flag2 = this.window.CreatedAt > this.window.Deadline;
            if (flag2)
            {
                double a2 = DateTimeExtensions.SecondsBetween(a, this.window.LastAccess);
                this.currentFactor = this.curve.Evaluate(a2);
            }
            else
            {
                this.currentFactor = 1.0;
            }
            result = this.currentFactor;
        }
        return result;
    }

    private void UpdateWindow(DateTime a, float b)
    {
        // The two timestamps act as a toggle: a low reading sets Deadline only while active, and a
        // high reading sets CreatedAt only while inactive.
        bool flag = b <= (float)this.threshold;
        if (flag)
        {
            bool flag2 = this.window.CreatedAt > this.window.Deadline;
            if (flag2)
            {
                this.window.Deadline = a;
            }
        }
        else
        {
            bool flag3 = this.window.Deadline > this.window.CreatedAt;
            if (flag3)
            {
                // LastAccess moves only after a long enough pause. With a minimum pause of 30
                // seconds, a 10-second dip keeps the curve counting from the earlier start.
                bool flag4 = DateTimeExtensions.SecondsBetween(a, this.window.Deadline) >= this.model.GetMinimumPauseSeconds();
                if (flag4)
                {
                    this.window.LastAccess = a;
                }
                this.window.CreatedAt = a;
            }
        }
    }

    private readonly CorrectionCurve curve;

    private readonly ushort threshold;

    private readonly DefaultCreepModel model;

    private readonly TimeWindow window;

    private DateTime lastUpdate;

    private double currentFactor;
}
