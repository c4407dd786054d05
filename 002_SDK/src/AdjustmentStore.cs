/*
 * Holds the sample series keyed by gain and delay, handing out and replacing the dictionary by
 * reference, so every caller shares the same instance.
 */
using System.Collections.Generic;
using System.Diagnostics;
using BrisaVo.SDK.Models;

internal sealed class AdjustmentStore
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Dictionary<GainDelay, List<SampleSeries>> adjustments = new Dictionary<GainDelay, List<SampleSeries>>();

    public AdjustmentStore()
    {
    }

    public Dictionary<GainDelay, List<SampleSeries>> GetAdjustments()
    {
        return this.adjustments;
    }

    public void SetAdjustments(Dictionary<GainDelay, List<SampleSeries>> a)
    {
        this.adjustments = a;
    }
}
