/*
 * Turns raw sensor readings into values on the us scale through calibration tables measured at a
 * grid of gain and delay settings. Each table holds rows of raw value and calibrated value, and a
 * reading is converted by linear interpolation between the rows around it. For a gain/delay pair
 * between grid points, the four surrounding tables are blended with weights based on distance in
 * log-gain/log-delay space. The resulting per-raw lookup curve is cached per pair, so SetData must
 * run before any conversion, and it discards the cache.
 */
using BrisaVo.SDK.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;

namespace BrisaVo.SDK.Calibration.RawToUsConverters
{
    internal class RawToUsConverter : IRawToUsConverter
    {
        /// <summary>
        /// Scale written onto converted frames; the table values are already multiplied by it.
        /// </summary>
        private double frameScale;
        /// <summary>
        /// Indexed as [gain index, delay index]; each entry has raw in column 0 and the calibrated
        /// value in column 1, raw ascending, as the binary search in findPoint needs.
        /// </summary>
        private ushort[,][,] calPoints;
        /// <summary>
        /// Maps each calibrated gain, in ascending key order, to its first index into calPoints;
        /// delayInd does the same for the second index.
        /// </summary>
        private SortedList<int, int> gainInd;
        private SortedList<int, int> delayInd;
        private List<int> ohms;
        /// <summary>
        /// One lookup curve per gain/delay pair, built on first use and kept until SetData clears
        /// it.
        /// </summary>
        private readonly Dictionary<GainDelay, ushort[]> cache = new Dictionary<GainDelay, ushort[]>();
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        public RawToUsConverter()
        {
        }

        public string Name => this.name;

        private void setName(string value) => this.name = value;

        public void ConvertRawToUs(IDataFrame rawUsFrame)
        {
            var curve = this.getCurve(rawUsFrame.GainDelay);
            // Raw values past the end of the curve get its last entry.
            rawUsFrame.SetAll((ushort raw, Point position) => { return this.ConvertPix(curve, raw); });

            rawUsFrame.Scale    = this.frameScale;
            rawUsFrame.Units    = BrisaVoDataUnits.uS;
        }

        public double ConvertRawToUs(ushort raw, GainDelay gainDelay, bool frameScaling)
        {
            var curve = this.getCurve(gainDelay);
            var x = this.ConvertPix(curve, raw);
            // With frameScaling the curve value is divided by frameScale; otherwise the scaled
            // integer from the curve is returned.
            var us = frameScaling ? x / this.frameScale : x;
            return us;
        }

        private ushort[] getCurve(GainDelay gainDelay)
        {
            // The first request for a pair builds its whole curve; later requests reuse it until
            // SetData clears the cache.
            if (false == this.cache.ContainsKey(gainDelay))
            {
                var calPointsForGaidDelay = this.getCalPointsForGainDelay(gainDelay);
                var curve = this.calcCurve(calPointsForGaidDelay);
                this.cache.Add(gainDelay, curve);
            }
            var result = this.cache[gainDelay];
            return result;
        }

        private ushort[,] getCalPointsForGainDelay(GainDelay gainDelay)
        {
            this.getLowerUpperIndex(gainDelay, out var lowerG, out var upperG, out var lowerD, out var upperD);

            // An exact grid point returns the stored table itself.
            if (lowerG == upperG && lowerD == upperD)
            {
                return this.calPoints[this.gainInd[lowerG], this.delayInd[lowerD]];
            }

            // Off-grid pairs keep the raw column of the table at the smallest gain and delay and
            // recompute only the value column. Convert.ToUInt16 rounds to nearest and throws
            // OverflowException outside 0..65535.
            var result = (ushort[,])this.calPoints[this.gainInd.Values[0], this.delayInd.Values[0]].Clone();
            for (int i = 0; i < result.GetLength(0); i++)
            {
                var raw = result[i, 0];
                var value = this.getRawValue(raw, gainDelay, lowerG, upperG, lowerD, upperD);
                result[i, 1] = Convert.ToUInt16(value);
            }

            return result;
        }

        private ushort[] calcCurve(ushort[,] calPoints)
        {
            // The curve covers raw 0 up to the last row's raw.
            var maxRaw = calPoints[calPoints.GetLength(0) - 1, 0];
            var result = new ushort[maxRaw + 1];
            for (int raw = 0; raw <= maxRaw; raw++)
            {
                var pix = this.ConvertPix(calPoints, (ushort)raw);
                result[raw] = Convert.ToUInt16(pix);
            }

            return result;
        }

        /// <summary>
        /// Blends the four corner tables evaluated at raw; each corner's weight is the cell
        /// diagonal minus that corner's distance to the target, so nearer corners count more.
        /// Example: gains 10 and 40, equal delays, target gain 20: diagonal ln 4 ≈ 1.386, each gain
        /// corner is ln 2 ≈ 0.693 away, weights are equal and the result is the plain mean.
        /// </summary>
        private double getRawValue(ushort raw, GainDelay gainDelay,
            int lowerGain, int upperGain, int lowerDelay, int upperDelay)
        {
            var loGaLoDel = this.ConvertPix(this.calPoints[this.gainInd[lowerGain], this.delayInd[lowerDelay]], raw);
            var loGaUpDel = this.ConvertPix(this.calPoints[this.gainInd[lowerGain], this.delayInd[upperDelay]], raw);
            var upGaLoDel = this.ConvertPix(this.calPoints[this.gainInd[upperGain], this.delayInd[lowerDelay]], raw);
            var upGaUpDel = this.ConvertPix(this.calPoints[this.gainInd[upperGain], this.delayInd[upperDelay]], raw);

            var dGaLoGa = this.sqr(lowerGain, lowerDelay, upperGain, upperDelay);
            var dGaLoGaT = dGaLoGa - this.sqr(lowerGain, lowerDelay, gainDelay.Gain, gainDelay.Delay);
            var dGaUpGaT = dGaLoGa - this.sqr(lowerGain, upperDelay, gainDelay.Gain, gainDelay.Delay);
            var dGaLoGaTu = dGaLoGa - this.sqr(upperGain, lowerDelay, gainDelay.Gain, gainDelay.Delay);
            var dGaUpGaTu = dGaLoGa - this.sqr(upperGain, upperDelay, gainDelay.Gain, gainDelay.Delay);

            var alpha = dGaLoGaT + dGaUpGaT + dGaLoGaTu + dGaUpGaTu;

            var beta = (
                loGaLoDel * dGaLoGaT + loGaUpDel * dGaUpGaT + upGaLoDel * dGaLoGaTu + upGaUpDel * dGaUpGaTu
                ) / alpha;

            return beta;
        }

        /// <summary>
        /// Lower is the largest key below the target, upper the first key at or above it. Example:
        /// gains 10, 20, 40 with target 25 give 20 and 40; target 20 gives 20 and 20. A target
        /// below the first key gives the first key for both; one above the last key throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void getLowerUpperIndex(GainDelay gainDelay, out int lowerG, out int upperG, out int lowerD, out int upperD)
        {
            using (var gains = this.gainInd.Keys.GetEnumerator())
            {
                gains.MoveNext();
                lowerG = gains.Current;

                while (gains.Current < gainDelay.Gain)
                {
                    lowerG = gains.Current;
                    if (false == gains.MoveNext())
                        throw new ArgumentOutOfRangeException("Gain " + gainDelay.Gain + " is out of calibration range");
                }

                if (gains.Current == gainDelay.Gain) lowerG = gains.Current;

                upperG = gains.Current;
            }

            using (var delays = this.delayInd.Keys.GetEnumerator())
            {
                delays.MoveNext();
                lowerD = delays.Current;

                while (delays.Current < gainDelay.Delay)
                {
                    lowerD = delays.Current;
                    if (false == delays.MoveNext())
                        throw new ArgumentOutOfRangeException("Delay " + gainDelay.Delay + " is out of calibration range");
                }

                if (delays.Current == gainDelay.Delay) lowerD = delays.Current;
                upperD = delays.Current;
            }
        }

        /// <summary>
        /// Euclidean distance in log-gain/log-delay space; all four values must be positive for the
        /// logs to be finite.
        /// </summary>
        private double sqr(int g1, int d1, int g2, int d2)
        {
            var results = Math.Sqrt(
                Math.Log((double)g1 / g2) * Math.Log((double)g1 / g2) +
                Math.Log((double)d1 / d2) * Math.Log((double)d1 / d2)
            );

            return results;
        }

        private ushort ConvertPix(ushort[] ptrCurve, ushort raw) => ptrCurve.Length > raw ? ptrCurve[raw] : ptrCurve[ptrCurve.Length - 1];

        private double ConvertPix(ushort[,] calPoints, ushort raw)
        {
            var i = findPoint(calPoints, raw);
            // When the found row lies above the raw value, the row before it is the lower bracket;
            // below the first row the first row's value is taken.
            var j = calPoints[i, 0] > raw && i > 0 ? i - 1 : i;

            double param1;
            if (j == i)
            {
                param1 = calPoints[j, 1];
            }
            else
            {
                double param0 = calPoints[j, 0];
                double param2 = calPoints[i, 0];

                double param4 = calPoints[j, 1];
                double param6 = calPoints[i, 1];

                // Example: rows (100, 5000) and (200, 3000) with raw 150 give 5000 +
                // (-2000)·50/100 = 4000.
                param1 = param4 + (param6 - param4) * (raw - param0) / (param2 - param0);
            }
            return param1;
        }

        /// <summary>
        /// Binary search on column 0: returns the row whose raw equals rawValue when found, the
        /// upper row for a value between two rows, and the last row for a value above them all.
        /// </summary>
        private int findPoint(ushort[,] param1, ushort rawValue)
        {
            int point = 0;
            int higher = param1.GetLength(0) - 1;

            do
            {
                int middle = (point + higher) / 2;
                if (rawValue < param1[middle, 0])
                {
                    higher = middle;
                }
                else if (rawValue > param1[middle, 0])
                {
                    point = middle;
                }
                else
                {
                    return middle;
                }

            } while (higher - point > 1);

            return (rawValue == param1[point, 0] ? point : higher);
        }

        public void SetData(RawToUsMeasure data)
        {
            this.frameScale = data.FrameScale;
            this.calPoints = data.CalPoints;
            this.gainInd = data.GainInd;
            this.delayInd = data.DelayInd;
            this.ohms = data.Ohms;
            // Cached curves came from the previous tables, so they are dropped.
            this.cache.Clear();

            setName(data.Name);
        }

        public RawToUsMeasure GetData()
        {
            var result = new RawToUsMeasure
            {
                FrameScale = this.frameScale,
                CalPoints = this.calPoints,
                GainInd = this.gainInd,
                DelayInd = this.delayInd,
                Name = this.Name,
                Ohms = this.ohms
            };
            return result;
        }
    }
}
