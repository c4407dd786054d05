/*
 * Finds a bounding box around the frame's intensity by trimming 2.5 percent of the total from each
 * edge, then splits the frame into quadrants at the centre of that box. The constructor must run
 * getBoxRect, then getSplitPoint, then setPercents in that order, because the base percentages are
 * computed from the SplitPoint that the first two steps produce. Row and column totals are
 * gathered with or without a mask, and both paths end in doCalculations, which turns the totals
 * into shares and walks in from each side.
 */
using System.Drawing;
using System.Linq;
using BrisaVo.SDK.Devices;

namespace BrisaVo.SDK.Models
{
    /// <summary>
    /// Расчёт квадрантов интенсивности кадра, с выделением объекта ограничивающей рамкой.
    /// Точка разреза рассчитывается как центр прямоугольника.
    /// </summary>
    internal class FrameQuadrantsBox : FrameQuadrants
    {
        /// <summary>
        /// Box in pixel indices whose right and bottom edges are exclusive; Rectangle.Empty when no
        /// edge was found.
        /// </summary>
        public readonly Rectangle BoxRect;

        public FrameQuadrantsBox(IDataFrame frame, FrameMask mask = null)
        {
            BoxRect = getBoxRect(frame, mask);

            SplitPoint = getSplitPoint(BoxRect);

            setPercents(frame, mask);
        }

        protected Rectangle getBoxRect(IDataFrame frame, FrameMask mask)
        {
            Rectangle boxRect;

            if (mask == null)
            {
                boxRect = getBoxRect(frame);
            }
            else
            {
                // Массив итоговых для каждой строки
                var totalsByRow = new uint[frame.Height];
                var totalsByColumn = new uint[frame.Width];

                var buffer = frame.ToArray();

                for (var row = 0; row < frame.Height; row++)
                {
                    var stride = row * frame.Width;
                    for (var column = 0; column < frame.Width; column++)
                    {
                        // Only pixels the mask lets through feed the row and column totals, so the
                        // box reflects the masked region alone.
                        var maskPoint = mask.Get(column, row);
                        if (maskPoint)
                        {
                            var bufferByte = buffer[stride + column];
                            totalsByRow[row] += bufferByte;
                            totalsByColumn[column] += bufferByte;
                        }
                    }
                }

                boxRect = doCalculations(totalsByRow, totalsByColumn);
            }

            return boxRect;
        }

        protected Rectangle getBoxRect(IDataFrame frame)
        {
            // Массив итоговых для каждой строки
            var totalsByRow = new uint[frame.Height];
            var totalsByColumn = new uint[frame.Width];

            var buffer = frame.ToArray();


            for (var row = 0; row < frame.Height; row++)
            {
                var stride = row * frame.Width;
                for (var column = 0; column < frame.Width; column++)
                {
                    var bufferByte = buffer[stride + column];
                    totalsByRow[row] += bufferByte;
                    totalsByColumn[column] += bufferByte;
                }
            }

            var boxRect = doCalculations(totalsByRow, totalsByColumn);

            return boxRect;
        }

        /// <summary>
        /// Shares are percentages of the sum of the row totals. If that sum is 0, every share is
        /// NaN and every comparison below fails, so the box becomes the whole frame.
        /// </summary>
        private Rectangle doCalculations(uint[] totalsByRow, uint[] totalsByColumn)
        {
            // Сумма интенсивностей на кадре
            float sum = totalsByRow.Sum(x => (long)x);

            // Доли итогов по строкам
            var rowsPercent = new float[totalsByRow.Length];
            // Доли итогов по столбцам
            var columnsPercent = new float[totalsByColumn.Length];

            // Вычисление долей для каждой строки и каждого столбца
            for (var i = 0; i < totalsByRow.Length; i++)
                rowsPercent[i] = totalsByRow[i] * 100 / sum;

            for (var i = 0; i < totalsByColumn.Length; i++)
                columnsPercent[i] = totalsByColumn[i] * 100 / sum;

            var x1 = -1;
            var y1 = -1;
            var x2 = -1;
            var y2 = -1;

            // OX - начало, алгоритмом 2.5% от начала
            var sum2 = 2.5f;
            // Example: column shares of 1, 1 and 3 percent leave 1.5, then 0.5 of the budget, and
            // column 2 exceeds what is left, so x1 = 2; the trimmed columns never total more than
            // 2.5 percent.
            for (var i = 0; i < columnsPercent.Length; i++)
            {
                if (columnsPercent[i] <= sum2)
                {
                    sum2 -= columnsPercent[i];
                }
                else
                {
                    // Индекс столбца, с которого начинается рамка
                    x1 = i;
                    break;
                }
            }

            // OX - конец, алгоритмом 2.5% от конца
            sum2 = 2.5f;
            // The scan from the right works the same way, but stores one past the kept column so
            // that x2 - x1 is the width.
            for (var i = columnsPercent.Length - 1; i >= 0; i--)
            {
                if (columnsPercent[i] <= sum2)
                {
                    sum2 -= columnsPercent[i];
                }
                else
                {
                    // Индекс столбца, на котором заканчивается рамка по OX
                    x2 = i + 1;
                    break;
                }
            }

            // OY - начало, алгоритмом 2.5% от начала
            sum2 = 2.5f;
            for (var i = 0; i < rowsPercent.Length; i++)
            {
                if (rowsPercent[i] <= sum2)
                {
                    sum2 -= rowsPercent[i];
                }
                else
                {
                    // Индекс строки, с которой начинается рамка по OY
                    y1 = i;
                    break;
                }
            }
            

            // OY - конец, алгоритмом 2.5% от конца
            sum2 = 2.5f;
            // An edge stays -1 only when every line fits inside the remaining budget, and that
            // yields Rectangle.Empty below.
            for (var i = rowsPercent.Length - 1; i >= 0; i--)
            {
                if (rowsPercent[i] <= sum2)
                {
                    sum2 -= rowsPercent[i];
                }
                else
                {
                    // Индекс пиксельной строки, которая заканчивается на OY
                    y2 = i + 1;
                    break;
                }
            }


            // Размер квадрата
            var boxRect = x1 == -1 || y1 == -1 || x2 == -1 || y2 == -1
                ? Rectangle.Empty
                : new Rectangle(x1, y1, x2 - x1, y2 - y1);
            return boxRect;
        }

        /// <summary>
        /// Centre of the box in the same pixel units, e.g. Left 2 and Width 10 give X = 7.0; an
        /// empty box gives null.
        /// </summary>
        protected PointD getSplitPoint(Rectangle boxRect)
        {
            var result = boxRect == Rectangle.Empty
                ? null
                : new PointD(
                    boxRect.Left + boxRect.Width/2.0,
                    boxRect.Top + boxRect.Height/2.0);
            return result;
        }
    }
}
