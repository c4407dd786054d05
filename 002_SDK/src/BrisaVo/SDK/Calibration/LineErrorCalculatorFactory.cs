using System.Linq;
using BrisaVo.SDK.LineAdjustments;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Calibration
{
    /// <summary>
    /// Makes the line error calculator of a gain and delay from its measures; a gain and delay
    /// that was not measured uses the first measured one, and no measures give no calculator.
    /// </summary>
    class LineErrorCalculatorFactory
    {
        readonly LineAdjustmentMeasureSet measureSet;
        readonly LineMeasurePrecalculator precalculator = new LineMeasurePrecalculator();

        public LineErrorCalculatorFactory(LineAdjustmentMeasureSet measureSet)
        {
            this.measureSet = measureSet;
        }

        public LineErrorCalculator Create(GainDelay gainDelay)
        {
            if (!measureSet.GainDelays.TryGetValue(gainDelay, out var measures))
                measures = measureSet.GainDelays.Values.FirstOrDefault();
            if (measures == null || measures.Count == 0)
                return null;

            var precalculated = measures.Select(precalculator.Precalculate).OrderBy(m => m.NominalTarget);
            return new LineErrorCalculator(new PrecalculatedLineMeasures(precalculated));
        }
    }
}
