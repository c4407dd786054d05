/*
 * Corrects a reading r by dividing it by one plus the slope for r times s minus r, which is the
 * sum of the other readings in its line.
 */
using BrisaVo.SDK.LineAdjustments;
namespace BrisaVo.SDK.Calibration
{
    class LineErrorCalculator
    {
        private readonly PrecalculatedLineMeasures measures;

        public LineErrorCalculator(PrecalculatedLineMeasures measures)
        {
            this.measures = measures;
        }

        public double Calculate(double r, double s)
        {
            s -= r;
            var slope = measures.GetSlope(r) * s;
            var d = r / (1.0 + slope);
            var result = d;
            return result;
        }
    }
}
