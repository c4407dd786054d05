using System;
using System.Diagnostics;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Models
{
    /// <summary>
    /// Frame split to 4 quadrants
    /// </summary>
    public class FrameQuadrants
    {
        private enum Coordinate
        {
            X,
            Y
        }

        /// <summary>
        /// Pressure percent strength on first quadrant
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double q1Percent;

        /// <summary>
        /// Pressure percent strength on second quadrant
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double q2Percent;

        /// <summary>
        /// Pressure percent strength on third quadrant
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double q3Percent;

        /// <summary>
        /// Pressure percent strength on fourth quadrant
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double q4Percent;


        /// <summary>
        /// Cog of sesnsor data frame
        /// Central point of frame for splitting on 4 quadrants
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PointD quadrantsSplitPoint;


        /// <summary>
        /// Quadrants constructor without split point and values
        /// </summary>
        protected FrameQuadrants()
            : this(null, Double.NaN, Double.NaN, Double.NaN, Double.NaN)
        {
        }

        /// <summary>
        /// Quadrants constructor for precalculated quadrants values
        /// </summary>
        /// <param name="quadrantsSplitPoint">Frame CoG or crossing point of quadrants</param>
        /// <param name="Q1">Quarant 1 strenght %</param>
        /// <param name="Q2">Quadrant 2 strenght %</param>
        /// <param name="Q3">Quadrant 3 strenght %</param>
        /// <param name="Q4">Quadrant 4 strenght %</param>
        protected FrameQuadrants(PointD quadrantsSplitPoint, double Q1, double Q2, double Q3, double Q4)
        {
            setQ1Percent(Q1);
            setQ2Percent(Q2);
            setQ3Percent(Q3);
            setQ4Percent(Q4);

            SplitPoint = quadrantsSplitPoint;
        }

        /// <summary>
        /// Quadrants constructor for split point for frame & frame righ
        /// mask if exits (by default full mask)
        /// </summary>
        public FrameQuadrants(PointD quadrantsSplitPoint
                            , IDataFrame frame
                            , FrameMask mask = null)
        {
            // Assigned first because the range check below reads SplitPoint; a null split point
            // makes that check throw.
            SplitPoint = quadrantsSplitPoint;

            // The edges equal to Width or Height are accepted, so a split on the right or bottom
            // border still gets percents; beyond the frame every quadrant is NaN.
            if (SplitPoint.X < 0 || SplitPoint.X > frame.Width
                || SplitPoint.Y < 0 || SplitPoint.Y > frame.Height)
            {
                setQ4Percent(Double.NaN);
                setQ3Percent(Double.NaN);
                setQ2Percent(Double.NaN);
                setQ1Percent(Double.NaN);
            }
            else
            {
                setPercents(frame, mask);
            }
        }
        #region Accessors

        /// <summary>
        /// Pressure percent strength on first quadrant
        /// </summary>
        public Double Q1Percent
        {
            get { return q1Percent; }
        }


        private void setQ1Percent(Double value)
        {
            q1Percent = value;
        }


        /// <summary>
        /// Pressure percent strength on second quadrant
        /// </summary>
        public Double Q2Percent
        {
            get { return q2Percent; }
        }


        private void setQ2Percent(Double value)
        {
            q2Percent = value;
        }


        /// <summary>
        /// Pressure percent strength on third quadrant
        /// </summary>
        public Double Q3Percent
        {
            get { return q3Percent; }
        }


        private void setQ3Percent(Double value)
        {
            q3Percent = value;
        }


        /// <summary>
        /// Pressure percent strength on fourth quadrant
        /// </summary>
        public Double Q4Percent
        {
            get { return q4Percent; }
        }


        private void setQ4Percent(Double value)
        {
            q4Percent = value;
        }


        /// <summary>
        /// Cog of sesnsor data frame
        /// Central point of frame for splitting on 4 quadrants
        /// </summary> 
        public PointD SplitPoint
        {
            get { return quadrantsSplitPoint; }
            protected set { quadrantsSplitPoint = value; }
        }

        #endregion Accessors


        /// <summary>
        /// Even split placed in the frame centre, for example 25 per quadrant of 20x10 gives split
        /// point (10, 5). These are values out of 100, the same scale setPercents yields.
        /// </summary>
        public static FrameQuadrants GetBalanced(int frameWidth, int frameHeight)
        {
            var result = new FrameQuadrants(
                new PointD(frameWidth / 2.0, frameHeight / 2.0)
                , 25, 25, 25, 25);

            return result;
        }


        /// <summary>
        /// Calc Percent
        /// </summary>
        protected void setPercents(IDataFrame frame, FrameMask mask)
        {
            // When the masked total is zero, each division below gives NaN or infinity rather than
            // throwing.
            double frameSum = sum(mask, frame);
            setQ1Percent(getLeftTopQuadrantValue(SplitPoint, frame, mask) * 100 / frameSum);
            setQ2Percent(getRightTopQuadrantValue(SplitPoint, frame, mask) * 100 / frameSum);
            setQ3Percent(getLeftBottomQuadrantValue(SplitPoint, frame, mask) * 100 / frameSum);
            setQ4Percent(getRightBottomQuadrantValue(SplitPoint, frame, mask) * 100 / frameSum);
        }


        /// <summary>
        /// Total over the whole frame, limited to the cells the mask allows; it is the
        /// denominator for all four quadrant percents.
        /// </summary>
        private double sum(FrameMask mask, IDataFrame sFrame)
        {
            double result = 0;
            for (int y = 0; y < sFrame.Height; y++)
            {
                for (int x = 0; x < sFrame.Width; x++)
                {
                    if (mask == null || mask.Get(x, y))
                    {
                        result += sFrame.Get(x, y);
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Both bounds are inclusive. A negative upper bound, which happens when the split point is
        /// below 1, leaves the loop empty and adds zero.
        /// </summary>
        private double sum(IDataFrame frame, FrameMask mask, int xFrom, int xTo, int yFrom, int yTo)
        {
            double dPressureQuantum = 0;
            var frameData = frame.ToArray();

            for (var y = yFrom; y <= yTo; y++)
            {
                var offsetY = y * frame.Width;

                for (var x = xFrom; x <= xTo; x++)
                {
                    if (mask == null || mask.Get(x, y))
                    {
                        dPressureQuantum += frameData[offsetY + x];
                    }
                }
            }

            return dPressureQuantum;
        }

        /// <summary>
        /// Adds a single row (X) or a single column (Y), scaled by the fraction of that line that
        /// lies inside the quadrant. A zero weight skips reading entirely.
        /// </summary>
        private double sum(IDataFrame frame, FrameMask mask, int from, int to, int fixedIndex, double weight, Coordinate coordinate)
        {
            double result;
            if (weight == 0)
            {
                result = 0;
            }
            else
            {
                double dPressureQuantum = 0;
                var frameData = frame.ToArray();
                switch (coordinate)
                {
                    case Coordinate.X:
                        int offsetY = fixedIndex * frame.Width;
                        for (int x = from; x <= to; x++)
                        {
                            if (mask == null || mask.Get(x, fixedIndex))
                            {
                                dPressureQuantum += frameData[offsetY + x];
                            }
                        }
                        break;

                    case Coordinate.Y:
                        for (int y = from; y <= to; y++)
                        {
                            if (mask == null || mask.Get(fixedIndex, y))
                            {
                                dPressureQuantum += frame.Get(fixedIndex, y);
                            }
                        }
                        break;

                    // Reached only if another Coordinate value is added.
                    default: throw new NotImplementedException();
                }

                result = dPressureQuantum * weight;
            }

            return result;
        }


        /// <summary>
        /// Get Q1 (left upper) quuarter summary value (pressure)
        /// </summary>
        protected double getLeftTopQuadrantValue(PointD splitPoint, IDataFrame frame, FrameMask mask)
        {
            double dResult = 0;

            // Cells with index up to x lie wholly left of the split. For X = 3.4 that gives x = 2,
            // so columns 0..2 count in full and column 3 counts 0.4 of its value.
            int x = (int)splitPoint.X - 1;
            int y = (int)splitPoint.Y - 1;

            dResult += sum(frame, mask, 0, x, 0, y);

            // These are the fractional parts of the split point: offset is the share of row y+1
            // above the split and multiplier the share of column x+1 left of it.
            var offset = splitPoint.Y - (y + 1);
            var multiplier = splitPoint.X - (x + 1);
            dResult += sum(frame, mask, 0, x, y + 1, offset, Coordinate.X);
            dResult += sum(frame, mask, 0, y, x + 1, multiplier, Coordinate.Y);

            // The cell that holds the split point is divided in both directions, so its share is
            // the product of the two fractions, for example 0.4 * 0.3 = 0.12.
            var res = offset * multiplier;
            if (res > 0 && (mask == null || mask.Get(x + 1, y + 1)))
            {
                dResult += frame.Get(x + 1, y + 1) * res;
            }

            return dResult;
        }

        /// <summary>
        /// Get Q2 (right upper) quuarter summary value (pressure)
        /// </summary>
        protected double getRightTopQuadrantValue(PointD splitPoint, IDataFrame frame, FrameMask mask)
        {
            double dResult = 0;

            int x = (int)splitPoint.X + 1;

            int y = (int)splitPoint.Y - 1;

            // When X is a whole number no column is cut, so x becomes the split column itself and
            // its multiplier is 0. For X = 3.4 x is 4, and the cut column 3 contributes 4 - 3.4 =
            // 0.6.
            if (splitPoint.X % 1 == 0)
            {
                x--;
            }

            dResult += sum(frame, mask, x, frame.Width - 1, 0, y);

            var offset = splitPoint.Y - (y + 1);
            var multiplier = x - splitPoint.X;
            dResult += sum(frame, mask, x, frame.Width - 1, y + 1, offset, Coordinate.X);
            dResult += sum(frame, mask, 0, y, x - 1, multiplier, Coordinate.Y);

            var res = offset * multiplier;
            if (res > 0 && (mask == null || mask.Get(x - 1, y + 1)))
            {
                dResult += frame.Get(x - 1, y + 1) * res;
            }

            return dResult;
        }

        /// <summary>
        /// Get Q3 (left bottom) quuarter summary value (pressure)
        /// </summary>
        protected double getLeftBottomQuadrantValue(PointD splitPoint, IDataFrame frame, FrameMask mask)
        {
            double dResult = 0;

            int x = (int)splitPoint.X - 1;

            int y = (int)splitPoint.Y + 1;

            // This reads the SplitPoint property, not the splitPoint parameter. Both are the same
            // value only when called through setPercents.
            if (SplitPoint.Y % 1 == 0)
            {
                y--;
            }

            dResult += sum(frame, mask, 0, x, y, frame.Height - 1);

            // The share of the cut row y-1 that lies below the split; it is 0 when Y is a whole
            // number.
            var offset = y - splitPoint.Y;
            var multiplier = splitPoint.X - (x + 1);
            dResult += sum(frame, mask, 0, x, y - 1, offset, Coordinate.X);
            dResult += sum(frame, mask, y, frame.Height - 1, x + 1, multiplier, Coordinate.Y);

            var res = offset * multiplier;
            if (res > 0 && (mask == null || mask.Get(x + 1, y - 1)))
            {
                dResult += frame.Get(x + 1, y - 1) * res;
            }

            return dResult;
        }


        /// <summary>
        /// Get Q4 (right bottom) quuarter summary value (pressure)
        /// </summary>
        protected double getRightBottomQuadrantValue(PointD splitPoint, IDataFrame frame, FrameMask mask)
        {
            double dResult = 0;

            int x = (int)splitPoint.X + 1;

            int y = (int)splitPoint.Y + 1;

            // Same as Q2 and Q3: on an integer coordinate the split falls on a cell boundary, so
            // the lower-right block starts exactly there.
            if (splitPoint.X % 1 == 0)
            {
                x--;
            }

            if (splitPoint.Y % 1 == 0)
            {
                y--;
            }

            dResult += sum(frame, mask, x, frame.Width - 1, y, frame.Height - 1);

            var offset = y - splitPoint.Y;
            var multiplier = x - splitPoint.X;
            dResult += sum(frame, mask, x, frame.Width - 1, y - 1, offset, Coordinate.X);
            dResult += sum(frame, mask, y, frame.Height - 1, x - 1, multiplier, Coordinate.Y);

            var res = offset * multiplier;
            if (res > 0 && (mask == null || mask.Get(x - 1, y - 1)))
            {
                dResult += frame.Get(x - 1, y - 1) * res;
            }

            return dResult;
        }


        /// <summary>
        /// Flip Ns and/or rotate
        /// </summary>
        public FrameQuadrants ApplyFlipAndRotation(bool flip, int angle)
        {
            FrameQuadrants instance;
            if (flip)
            {
                switch (angle)
                {
                    case 0: instance = new FrameQuadrants(SplitPoint, Q2Percent, Q1Percent, Q4Percent, Q3Percent); break;
                    case 90: instance = new FrameQuadrants(SplitPoint, Q4Percent, Q2Percent, Q3Percent, Q1Percent); break;
                    case 180: instance = new FrameQuadrants(SplitPoint, Q3Percent, Q4Percent, Q1Percent, Q2Percent); break;
                    case 270: instance = new FrameQuadrants(SplitPoint, Q1Percent, Q3Percent, Q2Percent, Q4Percent); break;
                    default: instance = null; break;
                }
            }
            else
            {
                switch (angle)
                {
                    case 0: instance = new FrameQuadrants(SplitPoint, Q1Percent, Q2Percent, Q3Percent, Q4Percent); break;
                    case 90: instance = new FrameQuadrants(SplitPoint, Q3Percent, Q1Percent, Q4Percent, Q2Percent); break;
                    case 180: instance = new FrameQuadrants(SplitPoint, Q4Percent, Q3Percent, Q2Percent, Q1Percent); break;
                    case 270: instance = new FrameQuadrants(SplitPoint, Q2Percent, Q4Percent, Q1Percent, Q3Percent); break;
                    default: instance = null; break;
                }
            }

            return instance;
        }
    }
}
