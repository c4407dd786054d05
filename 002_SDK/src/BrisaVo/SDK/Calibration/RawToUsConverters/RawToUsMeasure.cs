/*
 * Holds one set of lookup tables for raw-to-us conversion: gain and delay settings mapped to index
 * positions, a resistance list, a frame scale and calibration point grids. SetDefault replaces
 * only the gain, delay and ohms tables with fixed values. It leaves CalPoints, FrameScale and Name
 * as they were.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace BrisaVo.SDK.Calibration.RawToUsConverters
{
    public class RawToUsMeasure
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SortedList<int, int> gainInd = new SortedList<int, int>();
        public SortedList<int, int> GainInd
        {
            get => gainInd; set
            {
                gainInd = value;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SortedList<int, int> delayInd = new SortedList<int, int>();
        public SortedList<int, int> DelayInd { get => delayInd; set => delayInd = value; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<int> ohms = new List<int>();
        public List<int> Ohms { get => ohms; set => ohms = value; }

        /// <summary>
        /// Each outer cell holds its own 2D ushort array, and the field stays null until it is
        /// assigned.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ushort[,][,] calPoints;
        public ushort[,][,] CalPoints { get => calPoints; set => calPoints = value; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double frameScale;
        public double FrameScale { get => frameScale; set => frameScale = value; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        public string Name { get => name; set => name = value; }

        public void SetDefault()
        {
            // Each key maps to its position in the sorted list, from 0 to 8; the last key is 255,
            // so gain 255 gives index 8.
            GainInd = new SortedList<int, int>()
            {
                { 1, 0 },
                { 2, 1 },
                { 4, 2 },
                { 8, 3 },
                { 16, 4 },
                { 32, 5 },
                { 64, 6 },
                { 128, 7 },
                { 255, 8 }
            };

            // This uses the same layout as GainInd, except that the last key is 250, which gives
            // index 8.
            DelayInd = new SortedList<int, int>()
            {
                { 1, 0},
                { 2, 1},
                { 4, 2},
                { 8, 3},
                { 16, 4},
                { 32, 5},
                { 64, 6},
                { 128, 7},
                { 250, 8}
            };

            // The cast truncates, so 148.9 becomes 148 and 216.8 becomes 216, and the list stays
            // in ascending order.
            Ohms = new double[] { 148.9, 216.8, 325.4, 461, 669, 800, 986, 2959, 4640, 5540, 9870, 17800, 32630, 55000, 177300, 324800 }.Select(it => (int)it).ToList();
        }
    }
}
