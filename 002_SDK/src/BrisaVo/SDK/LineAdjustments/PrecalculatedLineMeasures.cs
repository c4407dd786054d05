using System;
using System.Collections.Generic;
using System.Linq;

namespace BrisaVo.SDK.LineAdjustments
{
    internal class PrecalculatedLineMeasures
    {
        // One entry a whole µS, from the lowest measured target up to the highest.
        private readonly List<PrecalculatedLineMeasure> table = new List<PrecalculatedLineMeasure>();

        public PrecalculatedLineMeasures()
        {
        }

        /// <summary>
        /// Interpolates the slope between each pair of neighbouring measures, ordered by target.
        /// </summary>
        public PrecalculatedLineMeasures(IEnumerable<PrecalculatedLineMeasure> measures)
        {
            PrecalculatedLineMeasure previous = null;
            foreach (var measure in measures)
            {
                if (previous == null)
                    table.Add(measure);
                else
                    table.AddRange(GetItems(previous, measure).Skip(1));
                previous = measure;
            }
        }

        /// <summary>
        /// The slope at the whole µS nearest the value, held at the first and last measure
        /// outside them.
        /// </summary>
        public double GetSlope(double value)
        {
            if (table.Count == 0)
                return 0;
            int index = (int)Math.Round(value - table[0].NominalTarget);
            return table[Math.Max(0, Math.Min(table.Count - 1, index))].SlopeOnIntercept;
        }

        /// <summary>
        /// Rounds both endpoints in place, changing the items the caller passed in, then yields one
        /// item per whole step between them.
        /// </summary>
        public IEnumerable<PrecalculatedLineMeasure> GetItems(PrecalculatedLineMeasure item1,
                                                              PrecalculatedLineMeasure item2)
        {
            item1.NominalTarget = Math.Round(item1.NominalTarget);
            item2.NominalTarget = Math.Round(item2.NominalTarget);

            var deltaNominalTarget = item2.NominalTarget - item1.NominalTarget;

            // Equal rounded targets make this divide by zero, giving infinity or NaN, and the loop
            // then yields only item1's target.
            var deltaSlope = (item2.SlopeOnIntercept - item1.SlopeOnIntercept)/deltaNominalTarget;

            // Inclusive bound, so both endpoints are yielded: targets 3 and 5 give 3, 4 and 5,
            // with slopes stepping evenly. If item2 is smaller, nothing is yielded.
            for (int index = 0; index <= deltaNominalTarget; index++)
            {
                var item = new PrecalculatedLineMeasure
                               {
                                   NominalTarget = item1.NominalTarget + index,
                                   SlopeOnIntercept = item1.SlopeOnIntercept + deltaSlope*index
                               };
                yield return item;
            }
        }
    }
}
