/*
 * Holds a creep curve as time/factor pairs, with time in seconds, and returns the factor for any
 * time by linear interpolation between the two surrounding points. Past the last time it returns
 * the last factor. The constructor sorts the points and, when the earliest time is above 0.00001,
 * adds a point at time 0 with the first factor, so the curve is flat from zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrisaVo.SDK.Calibration.Creep.Sources
{
    class SenselCreepCurve : ICreepCurve
    {
        /// <summary>
        /// Seconds
        /// </summary>
        readonly List<double> timeLine;
        readonly List<double> factors;

        public SenselCreepCurve(IEnumerable<KeyValuePair<double, double>> curveData)
        {
            // Sorting is what lets getFactor use a binary search; empty input makes First throw.
            List<KeyValuePair<double, double>> kvps = curveData.OrderBy(_ => _.Key).ToList();

            // Make sure horizontal at start
            KeyValuePair<double, double> first = kvps.First();
            if (first.Key > 0.00001)
                kvps.Insert(0, new KeyValuePair<double, double>(0, first.Value));

            timeLine = kvps.Select(_ => _.Key).ToList();
            factors = kvps.Select(_ => _.Value).ToList();
        }
        public double GetFactor(double seconds)
        {
            double factor = getFactor(seconds);
            return factor;
        }
        public IReadOnlyCollection<double> GetTimeLine()
        {
            IReadOnlyCollection<double> res = this.timeLine.AsReadOnly();
            return res;
        }

        private double getFactor(double seconds)
        {
            if (seconds > this.timeLine.Last())
                return this.factors.Last();

            // An exact match returns its stored factor; otherwise BinarySearch returns the bitwise
            // complement of the index of the next larger time.
            int ix = this.timeLine.BinarySearch(seconds);
            if (ix >= 0)
                return factors[ix];

            int jx = ~ix;
            int lower = jx - 1;
            // Times 0 and 10 with factors 1.0 and 0.8 at 5 seconds give jx 1 and lower 0, so f =
            // 1.0 + (-0.2 / 10) * 5 = 0.9.
            double f = factors[lower] + (factors[jx] - factors[lower]) / (timeLine[jx] - timeLine[lower]) * (seconds - timeLine[lower]);
            return f;
        }
    }
}
