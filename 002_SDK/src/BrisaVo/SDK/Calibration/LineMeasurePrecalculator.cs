/*
 * Fits a least-squares line of real target readings against nominal loads, and stores the slope
 * divided by the intercept together with the nominal target.
 */
using BrisaVo.SDK.LineAdjustments;
using System.Collections.Generic;
using System.Linq;

namespace BrisaVo.SDK.Calibration
{
    class LineMeasurePrecalculator
    {
        public LineMeasurePrecalculator()
        {
        }

        public PrecalculatedLineMeasure Precalculate(LineAdjustmentMeasure measure)
        {
            var nominalAvg = measure.NominalLoads.Average();
            var nominalDiv = measure.NominalLoads.Average(_ => _ * _);
            var yOnX = GetSum(measure.RealTargets, measure.NominalLoads, nominalAvg, nominalDiv);
            var yOnY = GetSum(measure.RealTargets, yOnX, nominalAvg);
            var pm = new PrecalculatedLineMeasure
            {
                NominalTarget = measure.NominalTarget,
                SlopeOnIntercept = yOnX / yOnY
            };
            return pm;
        }

        /// <summary>
        /// Slope = (mean(xy) − mean(x)·mean(y)) / (mean(x²) − mean(x)²), with realL holding the
        /// nominal loads; for example, x=[1,2,3] and y=[10,8,6] give −2.
        /// </summary>
        double GetSum(List<double> realT, List<double> realL, double nominalAvg, double nominalDiv)
        {
            var sum = realT
                .Select((_, i) => _ * realL[i])
                .Average();
            var div = nominalAvg * realT.Average();
            var result = (sum - div) / (nominalDiv - nominalAvg * nominalAvg);
            return result;
        }

        /// <summary>
        /// Intercept = mean(y) − slope·mean(x); for the same data this is 8 − (−2)(2) = 12, so
        /// SlopeOnIntercept is −1/6.
        /// </summary>
        double GetSum(List<double> realT, double yOnX, double nominalAvg)
        {
            var result = realT.Average() - yOnX * nominalAvg;
            return result;
        }
    }
}
