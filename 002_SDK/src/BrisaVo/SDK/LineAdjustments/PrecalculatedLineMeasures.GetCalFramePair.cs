/*
 * Expands two line measures into one measure for each whole nominal target between them,
 * interpolating SlopeOnIntercept linearly.
 */
using BrisaVo.SDK.LightSources;
using System;
using System.Collections.Generic;

namespace BrisaVo.SDK.LineAdjustments
{
    internal class PrecalculatedLineMeasures
    {
        private IEnumerable<PrecalculatedLineMeasure> GetCalFramePair(PrecalculatedLineMeasure lineCalibration1, PrecalculatedLineMeasure lineCalibration2)
        {
            // The inputs' targets are rounded in place, and because this is an iterator that
            // happens only once enumeration starts; Math.Round rounds halves to even, so 2.5
            // becomes 2.
            lineCalibration1.NominalTarget = Math.Round(lineCalibration1.NominalTarget);
            lineCalibration2.NominalTarget = Math.Round(lineCalibration2.NominalTarget);

            var nominalIncrement = lineCalibration2.NominalTarget - lineCalibration1.NominalTarget;
            // Targets 10 and 13 with slopes 1.0 and 1.6 give an increment of 3 and a step of 0.2,
            // which yields 10/1.0, 11/1.2, 12/1.4 and 13/1.6.
            var slopeIncrement = (lineCalibration2.SlopeOnIntercept - lineCalibration1.SlopeOnIntercept) / nominalIncrement;

            // Both end targets are included; if the second target is below the first, nothing is
            // yielded.
            for (int n = 0; n <= nominalIncrement; n++)
                yield return new PrecalculatedLineMeasure
                {
                    NominalTarget = lineCalibration1.NominalTarget + n,
                    SlopeOnIntercept = lineCalibration1.SlopeOnIntercept + slopeIncrement * n
                };
        }
    }

}
