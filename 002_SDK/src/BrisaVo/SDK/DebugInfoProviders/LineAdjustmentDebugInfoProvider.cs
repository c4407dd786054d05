/*
 * Turns a line adjustment measure set into a debug table for one device. Get checks three things
 * in order: that a measure set exists, that the device has EldedexSettings, and that measures
 * exist for the device's gain and delay pair. Each failed check returns an info with only a title.
 * Otherwise GetMeasures builds the headers from the first measure's nominal loads and one row per
 * measure from its hysteresis values.
 */
using System.Collections.Generic;
using BrisaVo.SDK.Calibration;
using System.Linq;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Calibration.DebugInfoProviders;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.DebugInfoProviders
{
    /// <summary>
    /// Provides debug info related to line adjustement measures
    /// </summary>
    internal class LineAdjustmentDebugInfoProvider : ILineAdjustmentDebugInfoProvider
    {
        private const string LINE_ADJUSTMENT_MEASURE_SET_NOT_SET_TITLE = "Line adjustment measure set is not set";
        private const string DEVICE_SETTINGS_NOT_SUPPORTED_TITLE = "Device settings are not supported";
        private const string LINE_ADJUSTMENT_MEASURE_NOT_AVAILABLE_FORMAT = "Line adjustment measure is not available for gain {0} and delay {1}";
        private const string RIGHT_PRESSURE_LABEL = "Right pressure";

        private readonly LineAdjustmentMeasureSet measureSet;

        public LineAdjustmentDebugInfoProvider(LineAdjustmentMeasureSet measureSet)
        {
            this.measureSet = measureSet;
        }

        /// <summary>
        /// Gets LineAdjustmentDebugInfo with info about specified device
        /// </summary>
        public LineAdjustmentDebugInfo Get(IDevice device)
        {
            if (measureSet == null)
            {
                return new LineAdjustmentDebugInfo { Title = LINE_ADJUSTMENT_MEASURE_SET_NOT_SET_TITLE };
            }

            // Only EldedexSettings carry the gain and delay needed for lookup. Other settings
            // types get a title-only result. A null device throws.
            var settings = device.Settings as EldedexSettings;
            if (settings == null)
            {
                return new LineAdjustmentDebugInfo { Title = DEVICE_SETTINGS_NOT_SUPPORTED_TITLE };
            }

            var gainDelay = new GainDelay { Gain = settings.Gain, Delay = settings.Delay };
            // The lookup uses GainDelay as the dictionary key, so matching depends on its
            // equality. A key that holds an empty list is treated like a missing key, which also
            // keeps First below from throwing.
            if (!measureSet.GainDelays.ContainsKey(gainDelay) || !measureSet.GainDelays[gainDelay].Any())
            {
                return new LineAdjustmentDebugInfo
                {
                    Title = string.Format(LINE_ADJUSTMENT_MEASURE_NOT_AVAILABLE_FORMAT, gainDelay.Gain, gainDelay.Delay)
                };
            }

            return GetMeasures(measureSet.GainDelays[gainDelay]);
        }

        private LineAdjustmentDebugInfo GetMeasures(List<LineAdjustmentMeasure> measures)
        {
            var firstMeasure = measures.First();
            var info = new LineAdjustmentDebugInfo
            {
                Title = string.Empty,
                TableHeaders = firstMeasure.NominalLoads.Select(nl => nl.ToString("n2")).ToList(),
                DataRows = measures.Select(m => m.Hysteresis).ToList()
            };
            // Inserting at index 0 shifts the load headers one place to the right.
            info.TableHeaders.Insert(0, RIGHT_PRESSURE_LABEL);
            return info;
        }
    }
}
