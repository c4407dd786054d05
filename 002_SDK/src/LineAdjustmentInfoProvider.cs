/*
 * Produces a debug table of the line adjustment stored for a device's current gain and delay. Get
 * checks each stage in turn: a missing store, settings that are not EldedexSettings, or no or
 * empty entry for the key. At any failed stage it returns an info object whose Title explains it
 * instead of throwing. Otherwise BuildDebugInfo turns the stored series into headers and rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using BrisaVo.SDK.Calibration.DebugInfoProviders;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;

internal sealed class LineAdjustmentInfoProvider : ILineAdjustmentDebugInfoProvider
{
    private readonly AdjustmentStore store;

    public LineAdjustmentInfoProvider(AdjustmentStore a)
    {
        this.store = a;
    }

    public LineAdjustmentDebugInfo Get(IDevice a)
    {
        bool flag = this.store == null;
        LineAdjustmentDebugInfo result;
        if (flag)
        {
            result = new LineAdjustmentDebugInfo
            {
                Title = "Error correction manager not loaded yet"
            };
        }
        else
        {
            EldedexSettings eldedexSettings = a.Settings as EldedexSettings;
            bool flag2 = eldedexSettings == null;
            if (flag2)
            {
                result = new LineAdjustmentDebugInfo
                {
                    Title = "Could not cast device settingsf"
                };
            }
            else
            {
                // A new key is built from the settings, so a match depends on GainDelay equality
                // treating equal gain and delay as the same key.
                GainDelay gainDelay = new GainDelay
                {
                    Gain = eldedexSettings.Gain,
                    Delay = eldedexSettings.Delay
                };
                // Short-circuiting runs the indexer only when the key exists, and an empty list
                // counts as not found.
                bool flag3 = !this.store.GetAdjustments().ContainsKey(gainDelay) || !this.store.GetAdjustments()[gainDelay].Any<SampleSeries>();
                if (flag3)
                {
                    result = new LineAdjustmentDebugInfo
                    {
                        Title = string.Format("Line adjustment not found for Gain: {0}, Delay: {1}", gainDelay.Gain, gainDelay.Delay)
                    };
                }
                else
                {
                    result = this.BuildDebugInfo(this.store.GetAdjustments()[gainDelay]);
                }
            }
        }
        return result;
    }

    private LineAdjustmentDebugInfo BuildDebugInfo(List<SampleSeries> a)
    {
        // Headers come from the first series' secondary values as strings, and every series, the
        // first included, becomes one row of raw values.
        SampleSeries sampleSeries = a.First<SampleSeries>();
        LineAdjustmentDebugInfo lineAdjustmentDebugInfo = new LineAdjustmentDebugInfo
        {
            Title = string.Empty,
            TableHeaders = (from x in sampleSeries.GetSecondaryValues()
                            select x.ToString()).ToList<string>(),
            DataRows = (from x in a
                        select x.GetSecondaryValues().ToList<double>()).ToList<List<double>>()
        };
        // The label goes in front, so there is one more header than values per row. For example,
        // values {0.5, 1} give the headers "ON OFF     >>>", "0.5" and "1".
        lineAdjustmentDebugInfo.TableHeaders.Insert(0, "ON OFF     >>>");
        return lineAdjustmentDebugInfo;
    }
}
