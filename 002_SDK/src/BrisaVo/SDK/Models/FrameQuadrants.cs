/*
 * Splits a frame's intensity into four quadrants around a point that may fall between pixels, and
 * gives each quadrant's share of the frame total as a percentage. The public constructor checks
 * the split point against the frame bounds and then calls setPercents, which takes a total over
 * the whole frame and asks each of the four quadrant methods for its part. Each quadrant method
 * adds the whole pixels on its side of the split. It then adds the cut column and the cut row,
 * weighted by the fraction of them that lies on its side, and the corner pixel where they cross,
 * weighted by both fractions. An optional mask removes pixels from every sum. ApplyFlipAndRotation
 * reorders the stored percentages into a new instance without reading any frame.
 */
using System;
using System.Diagnostics;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Tools;

namespace BrisaVo.SDK.Models
{
    internal class FrameQuadrants
    {
        /// <summary>
        /// Chooses whether the weighted single-line sum runs along a row (X) or down a column (Y);
        /// in Y mode the y1 argument carries the column index and x1..x2 the row range.
        /// </summary>
        private enum calcDirection
        {
            //считать по оси X
            X,
            //считать по оси Y
            Y
        }

        /// <summary>
        /// Backing fields for the four percentages, hidden from the debugger so only the properties
        /// show there; ApplyFlipAndRotation reads them directly.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double q1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double q2;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double q3;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double q4;

        /// <summary>
        /// Cut position in pixel units; a fractional part means the cut runs through a pixel column
        /// or row, which is then shared between neighbouring quadrants.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PointD splitPoint;

        /// <summary>
        /// Leaves every percentage NaN and the split point null, for subclasses such as
        /// FrameQuadrantsBox that set SplitPoint themselves and then call setPercents.
        /// </summary>
        protected FrameQuadrants() : this(null, double.NaN, double.NaN, double.NaN, double.NaN)
        {
        }

        /// <summary>
        /// Stores the given values as they are, with no check that they add up to 100; GetBalanced
        /// and ApplyFlipAndRotation build instances this way.
        /// </summary>
        protected FrameQuadrants(PointD svSplitPoint, double q1, double q2, double q3, double q4)
        {
            Q1Percent = q1;
            Q2Percent = q2;
            Q3Percent = q3;
            Q4Percent = q4;

            SplitPoint = svSplitPoint;
        }

        /// <summary>
        /// A coordinate equal to the width or height still counts as inside, so a split on the far
        /// edge is accepted; a point outside gives NaN for all four quadrants and no sums are
        /// taken.
        /// </summary>
        public FrameQuadrants(PointD boxSplitPoint, IDataFrame frame, FrameMask mask = null)
        {
            SplitPoint = boxSplitPoint;

            var outsideXCoordinate = SplitPoint.X < 0 || SplitPoint.X > frame.Width;
            var outsideYCoordinate = SplitPoint.Y < 0 || SplitPoint.Y > frame.Height;

            if (outsideXCoordinate || outsideYCoordinate)
            {
                Q1Percent = Q2Percent = Q3Percent = Q4Percent = double.NaN;
            }
            else
            {
                setPercents(frame, mask);
            }
        }

        /// <summary>
        /// Процент интенсивности левого верхнего квадранта
        /// </summary>
        public double Q1Percent
        {
            get => q1;
            private set => q1 = value;
        }

        /// <summary>
        /// Процент интенсивности правого верхнего квадранта
        /// </summary>
        public double Q2Percent
        {
            get => q2;
            private set => q2 = value;
        }

        /// <summary>
        /// Процент интенсивности левого нижнего квадранта
        /// </summary>
        public double Q3Percent
        {
            get => q3;
            private set => q3 = value;
        }

        /// <summary>
        /// Процент интенсивности правого нижнего квадранта
        /// </summary>
        public double Q4Percent
        {
            get => q4;
            private set => q4 = value;
        }

        public PointD SplitPoint
        {
            get => splitPoint;
            protected set => splitPoint = value;
        }

        /// <summary>
        /// Создаёт квадранты, расположенные равновесно
        /// </summary>
        /// <param name="imageWidth">Ширина</param>
        /// <param name="imageHeight">Высота</param>
        public static FrameQuadrants GetBalanced(int imageWidth, int imageHeight)
        {
            // Splits at the exact centre, e.g. 640x480 gives (320, 240), with equal 25 percent
            // shares assumed rather than measured from any frame.
            var quadrants = new FrameQuadrants(
                new PointD(imageWidth / 2.0, imageHeight / 2.0),
                25.0,
                25.0,
                25.0,
                25.0
            );
            return quadrants;
        }

        /// <summary>
        /// SplitPoint must already be set, because each quadrant method reads it. If the masked
        /// total is zero, the double division gives NaN or infinity rather than an exception.
        /// </summary>
        protected void setPercents(IDataFrame frame, FrameMask mask)
        {
            // Sums in double over the whole frame, the same way the quadrant sums are taken.
            var grandTotal = calculateSum(frame, mask, 0, frame.Width - 1, 0, frame.Height - 1);

            Q1Percent = (getLeftTopQuadrantValue(SplitPoint, frame, mask) * 100) / grandTotal;
            Q2Percent = (getRightTopQuadrantValue(SplitPoint, frame, mask) * 100) / grandTotal;
            Q3Percent = (getLeftBottomQuadrantValue(SplitPoint, frame, mask) * 100) / grandTotal;
            Q4Percent = (getRightBottomQuadrantValue(SplitPoint, frame, mask) * 100) / grandTotal;
        }

        private int calculateSum(FrameMask mask, IDataFrame frame)
        {
            var sum = 0;
            for (var y = 0; y < frame.Height; y++)
            for (var x = 0; x < frame.Width; x++)
                if (mask == null || mask.Get(x, y))
                    sum += frame.Get(x, y);
            return sum;
        }

        /// <summary>
        /// Суммирует значение данных, начиная с х1 и заканчивая х2 для строк с y1 по y2
        /// </summary>
        /// <param name="x1">Начало отсчёта, включительно</param>
        /// <param name="x2">Конец отсчёта, включительно</param>
        /// <param name="y1">Первая строка, включительно</param>
        /// <param name="y2">Последняя строка, включительно</param>
        private double calculateSum(IDataFrame frame, FrameMask mask, int x1, int x2, int y1, int y2)
        {
            var sum = 0.0;
            // The frame is read as a flat row-major array indexed y * Width + x. An empty range
            // (x2 < x1 or y2 < y1) returns 0, which happens for the left or top quadrant when the
            // split lies on column or row 0.
            var frameRaw = frame.ToArray();
            for (var y = y1; y <= y2; y++)
            {
                var stride = y * frame.Width;
                for (var x = x1; x <= x2; x++)
                    if (mask == null || mask.Get(x, y))
                        sum += frameRaw[stride + x];
            }
            return sum;
        }

        /// <summary>
        /// Считает сумму по заданным осям и помножает на множитель.
        /// </summary>
        /// <param name="x1">Начало отсчёта, включительно</param>
        /// <param name="x2">Конец отсчёта, включительно</param>
        /// <param name="multiplier">Множитель</param>
        /// <param name="direction">Направление суммирования</param>
        private double calculateSum(IDataFrame frame, FrameMask mask, int x1, int x2, int y1, double multiplier, calcDirection direction)
        {
            // A zero weight means the split lies exactly on a pixel boundary, so there is no
            // partial line to add and the frame is not read at all.
            if (multiplier == 0)
            {
                return 0;
            }

            var sum = 0.0;
            var frameRaw = frame.ToArray();

            switch (direction)
            {
                // Sums row y1 from column x1 to column x2 through the flat array.
                case calcDirection.X:
                    var stride = y1 * frame.Width;
                    for (var i = x1; i <= x2; i++)
                    {
                        if (mask == null || mask.Get(i, y1))
                            sum += frameRaw[stride + i];
                    }
                    break;
                // Sums column y1 over rows x1 to x2 through frame.Get(column, row), with the mask
                // read in the same (column, row) order.
                case calcDirection.Y:
                    for (var i = x1; i <= x2; i++)
                    {
                        if (mask == null || mask.Get(y1, i))
                            sum += frame.Get(y1, i);
                    }
                    break;

                // Reachable only with a value cast outside the two enum members.
                default:
                    throw new NotImplementedException();
            }

            // Example: a cut row whose masked pixels sum to 300, taken with weight 0.5,
            // contributes 150.
            return sum * multiplier;
        }

        protected double getLeftTopQuadrantValue(PointD endPoint, IDataFrame frame, FrameMask mask)
        {
            var result = 0.0;

            // Example with split (10.5, 4.0): endX = 9 and endY = 3, so columns 0..9 of rows 0..3
            // count in full; multiplierY = 0 adds nothing from row 4, multiplierX = 0.5 adds half
            // of column 10 over rows 0..3, and the corner weight is 0.
            var endX = (int)endPoint.X - 1;
            var endY = (int)endPoint.Y - 1;

            result += calculateSum(frame, mask, 0, endX, 0, endY);

            // Fractions of the cut row and cut column that lie in this quadrant, each in [0, 1)
            // for non-negative coordinates.
            var multiplierY = endPoint.Y - (endY + 1);
            var multiplierX = endPoint.X - (endX + 1);

            result += calculateSum(frame, mask, 0, endX, endY + 1, multiplierY, calcDirection.X);

            result += calculateSum(frame, mask, 0, endY, endX + 1, multiplierX, calcDirection.Y);

            // Округлённый угол
            var multiplierCorner = multiplierX * multiplierY;
            // The pixel at (endX + 1, endY + 1) is cut in both directions, so it gets the product
            // of the two fractions; the guard also skips the read when either fraction is 0.
            if (multiplierCorner > 0 && (mask == null || mask.Get(endX + 1, endY + 1)))
            {
                result += frame.Get(endX + 1, endY + 1) * multiplierCorner;
            }

            return result;
        }

        protected double getRightTopQuadrantValue(PointD endPoint, IDataFrame frame, FrameMask mask)
        {
            var result = 0.0;

            var endX = (int)endPoint.X + 1;
            var endY = (int)endPoint.Y - 1;

            // Starting one column past the truncated X, and stepping back when X is whole, makes
            // the full columns begin at the first column wholly right of the split: X = 10.5 gives
            // endX = 11, while X = 10 gives endX = 10.
            if (endPoint.X % 1 == 0)
            {
                endX--;
            }

            result += calculateSum(frame, mask, endX, frame.Width - 1, 0, endY);

            var multiplierY = endPoint.Y - (endY + 1);
            var multiplierX = endX - endPoint.X;

            result += calculateSum(frame, mask, endX, frame.Width - 1, endY + 1, multiplierY, calcDirection.X);

            result += calculateSum(frame, mask, 0, endY, endX - 1, multiplierX, calcDirection.Y);

            // Округлённый угол
            var multiplierCorner = multiplierX * multiplierY;
            // The corner here is the cut column endX - 1 crossed with the cut row endY + 1.
            if (multiplierCorner > 0 && (mask == null || mask.Get(endX - 1, endY + 1)))
            {
                result += frame.Get(endX - 1, endY + 1) * multiplierCorner;
            }

            return result;
        }

        protected double getLeftBottomQuadrantValue(PointD endPoint, IDataFrame frame, FrameMask mask)
        {
            var result = 0.0;

            var endX = (int)endPoint.X - 1;
            // Rows follow the same step-back rule as the columns of the right quadrants: Y = 4.5
            // gives endY = 5, and Y = 4 gives endY = 4 once the next check steps back.
            var endY = (int)endPoint.Y + 1;

            if (SplitPoint.Y % 1 == 0)
            {
                endY--;
            }

            // Full rows run from endY to the last row; the cut row endY - 1 is added next with
            // weight endY - Y, e.g. 5 - 4.5 = 0.5.
            result += calculateSum(frame, mask, 0, endX, endY, frame.Height - 1);

            var multiplierY = endY - endPoint.Y;
            var multiplierX = endPoint.X - (endX + 1);

            result += calculateSum(frame, mask, 0, endX, endY - 1, multiplierY, calcDirection.X);

            // Cut column endX + 1, taken over the full rows endY to Height - 1.
            result += calculateSum(frame, mask, endY, frame.Height - 1, endX + 1, multiplierX, calcDirection.Y);

            // Округлённый угол
            var multiplierCorner = multiplierX * multiplierY;
            if (multiplierCorner > 0 && (mask == null || mask.Get(endX + 1, endY - 1)))
            {
                result += frame.Get(endX + 1, endY - 1) * multiplierCorner;
            }

            return result;
        }

        protected double getRightBottomQuadrantValue(PointD endPoint, IDataFrame frame, FrameMask mask)
        {
            var result = 0.0;

            var endX = (int)endPoint.X + 1;
            var endY = (int)endPoint.Y + 1;

            // Both coordinates use the step-back rule, so the full block starts at the first
            // column and row wholly past the split.
            if (endPoint.X % 1 == 0)
            {
                endX--;
            }

            if (endPoint.Y % 1 == 0)
            {
                endY--;
            }

            // The cut row endY - 1 and cut column endX - 1 are added next with their fractions,
            // and the pixel where they cross gets the product of both.
            result += calculateSum(frame, mask, endX, frame.Width - 1, endY, frame.Height - 1);

            var multiplierY = endY - endPoint.Y;
            var multiplierX = endX - endPoint.X;

            result += calculateSum(frame, mask, endX, frame.Width - 1, endY - 1, multiplierY, calcDirection.X);

            result += calculateSum(frame, mask, endY, frame.Height - 1, endX - 1, multiplierX, calcDirection.Y);

            // Округлённый угол
            var multiplierCorner = multiplierX * multiplierY;
            if (multiplierCorner > 0 && (mask == null || mask.Get(endX - 1, endY - 1)))
            {
                result += frame.Get(endX - 1, endY - 1) * multiplierCorner;
            }

            return result;
        }

        /// <summary>
        /// Builds a new instance with the percentages permuted and SplitPoint passed through
        /// unchanged; only angles 0, 90, 180 and 270 are handled, and any other angle returns null.
        /// </summary>
        public FrameQuadrants ApplyFlipAndRotation(bool doFlip, int rotationAngle)
        {
            FrameQuadrants result;

            if (doFlip)
            {
                switch (rotationAngle)
                {
                    // With flip and no rotation, each left quadrant swaps with its right
                    // neighbour: new Q1 = old Q2 and new Q3 = old Q4.
                    case 0:
                        result = new FrameQuadrants(SplitPoint,
                            q2, q1,
                            q4, q3
                        );
                        break;
                    case 90:
                        result = new FrameQuadrants(SplitPoint,
                            q4, q2,
                            q3, q1
                        );
                        break;
                    case 180:
                        result = new FrameQuadrants(SplitPoint,
                            q3, q4,
                            q1, q2
                        );
                        break;
                    case 270:
                        result = new FrameQuadrants(SplitPoint,
                            q1, q3,
                            q2, q4
                        );
                        break;
                    default:
                        result = null;
                        break;
                }
            }
            else
            {
                switch (rotationAngle)
                {
                    // Without flip, angle 0 only copies the values into a new object.
                    case 0:
                        result = new FrameQuadrants(SplitPoint,
                            q1, q2,
                            q3, q4
                        );
                        break;
                    // At 90 degrees without flip, new top-left takes old bottom-left (q3) and new
                    // top-right takes old top-left (q1).
                    case 90:
                        result = new FrameQuadrants(SplitPoint,
                            q3, q1,
                            q4, q2
                        );
                        break;
                    case 180:
                        result = new FrameQuadrants(SplitPoint,
                            q4, q3,
                            q2, q1
                        );
                        break;
                    case 270:
                        result = new FrameQuadrants(SplitPoint,
                            q2, q4,
                            q1, q3
                        );
                        break;
                    default:
                        result = null;
                        break;
                }
            }
            return result;
        }
    }
}
