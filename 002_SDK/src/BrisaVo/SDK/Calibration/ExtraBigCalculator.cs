/*
 * Extends a ushort sequence to totalCount + 1 entries by straight-line extrapolation. The slope
 * comes from the last value and a value about a fifth of the list back.
 */
using BrisaVo.SDK.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrisaVo.SDK.Calibration
{
    class ExtraBigCalculator
    {
        public ushort[] Calculate(ushort[] occupied, ushort totalCount)
        {
            // With no slope to work from, the result is totalCount + 1 copies of the single value,
            // or zeros when empty.
            if (occupied.Length < 2)
                return createEmpties(occupied, totalCount);

            List<ushort> res = occupied.ToList();
            // Each step extrapolates from the original occupied array, not the growing list, so
            // added points lie on one line; an input already longer than totalCount + 1 is
            // returned unchanged.
            while (res.Count <= totalCount)
            {
                double q = this.calculate(occupied, res.Count);
                res.Add(q.ToUShort());
            }

            return res.ToArray();
        }

        private ushort[] createEmpties(ushort[] occupied, ushort totalCount)
        {
            ushort first = occupied.Length == 0 ? (ushort)0 : occupied[0];
            ushort[] res = new ushort[totalCount + 1];
            for (int i = 0; i < res.Length; i++)
                res[i] = first;

            return res;
        }

        private double calculate(IReadOnlyList<ushort> occupied, double nextIndex)
        {
            int lastOccupiedIndex = occupied.Count - 1;
            ushort last = occupied[lastOccupiedIndex];

            int secondLastOccupiedIndex = this.getSecondLastOccupiedIndex(occupied);
            ushort secondLast = occupied[secondLastOccupiedIndex];
            if (secondLast == last)
                return secondLast;

            // Ten values with occupied[7] = 70 and occupied[9] = 90 at nextIndex 10 give 90 + (10
            // - 9) / (9 - 7) * 20 = 100.
            double res = last + (nextIndex - lastOccupiedIndex) * 1d / (lastOccupiedIndex - secondLastOccupiedIndex) * (last - secondLast);
            return res;
        }

        private int getSecondLastOccupiedIndex(IReadOnlyCollection<ushort> occupied)
        {
            // The step back is Count / 5, or one when that is zero: ten values give index 7, three
            // give index 1.
            int tenProc = occupied.Count / 5;
            int secondLast = tenProc == 0 ? occupied.Count - 2 : occupied.Count - 1 - tenProc;
            return secondLast;
        }
    }
}
