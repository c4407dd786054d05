/*
 * Derives quadrant percents from a split point at the centre of a box that trims the faint edges
 * of the pressure. The constructor sums each row and column (only mask-allowed cells when a mask
 * is given) and turns the sums into percents of the total. It drops up to 2.5 percent from every
 * side to get BoxRect. The box centre becomes SplitPoint, and the inherited setPercents splits the
 * frame there, so these steps must run in that order.
 */
using System;
using System.Drawing;
using System.Linq;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Models
{
    /// <summary>
    /// Frame split to 4 quadrants
    /// </summary>
    internal class FrameQuadrantsBox : FrameQuadrants
    {
        /// <summary>
        /// Column and row bounds of the trimmed box; Right and Bottom are exclusive, and it is
        /// Rectangle.Empty when a scan finds no bound.
        /// </summary>
        public readonly Rectangle BoxRect;

        /// <summary>
        /// Quadrants constructor for split point for frame & frame righ
        /// mask if exits (by default full mask)
        /// </summary>
        public FrameQuadrantsBox(IDataFrame frame, FrameMask mask = null)
        {
            BoxRect = getBoxRect(frame, mask);
            SplitPoint = getSplitPoint(BoxRect);
            setPercents(frame, mask);
        }

        protected Rectangle getBoxRect(IDataFrame frame, FrameMask mask)
        {
            if (mask == null)
            {
                return getBoxRect(frame);
            }

            // Row totals indexed by y and column totals indexed by x; each allowed cell adds its
            // value to one entry of each.
            uint[] yTpl = new uint[frame.Height];
            uint[] xTpl = new uint[frame.Width];

            var frameData = frame.ToArray();
            for (var y = 0; y < frame.Height; y++)
            {
                var pos = y * frame.Width;
                for (var x = 0; x < frame.Width; x++)
                {
                    if (mask.Get(x, y))
                    {
                        var val = frameData[pos + x];
                        yTpl[y] += val;
                        xTpl[x] += val;
                    }
                }
            }

            //Convert to %%
            return getBoxRect(yTpl, xTpl);
        }

        protected Rectangle getBoxRect(IDataFrame frame)
        {
            uint[] yTpl = new uint[frame.Height];
            uint[] xTpl = new uint[frame.Width];

            ushort val;

            var frameData = frame.ToArray();
            for (var y = 0; y < frame.Height; y++)
            {
                var pos = y * frame.Width;
                for (var x = 0; x < frame.Width; x++)
                {
                    val = frameData[pos + x];
                    yTpl[y] += val;
                    xTpl[x] += val;
                }
            }

            return getBoxRect(yTpl, xTpl);
        }


        private Rectangle getBoxRect(uint[] yTpl, uint[] xTpl)
        {
            // Row totals add up to the same grand total as the column totals, so one sum serves
            // both. When it is zero, every percent is NaN, each comparison below fails, and the
            // box covers the whole frame.
            var total = yTpl.Sum(e => (long)e);
            var res = new float[yTpl.Length];
            var resx = new float[xTpl.Length];


            for (int i = 0; i < yTpl.Length; i++)
            {
                res[i] = yTpl[i] * 100f / total;

            }
            for (int i = 0; i < xTpl.Length; i++)
            {
                resx[i] = xTpl[i] * 100f / total;

            }

            var min = -1;
            var max = -1;
            var minx = -1;
            var maxx = -1;

            // Columns are skipped while their percent fits in what remains of 2.5. With column
            // percents 1, 1, 1, 20, dist goes to 1.5 then 0.5, the third column exceeds it, and
            // minx is 2.
            var dist = 2.5f;
            for (var i = 0; i < xTpl.Length; i++)
            {
                if (resx[i] <= dist)
                {
                    dist -= resx[i];
                }
                else
                {
                    minx = i;
                    break;
                }
            }
            dist = 2.5f;
            for (var i = xTpl.Length - 1; i >= 0; i--)
            {
                if (resx[i] <= dist)
                {
                    dist -= resx[i];
                }
                else
                {
                    // One past the last kept column, so maxx - minx is the width.
                    maxx = i + 1;
                    break;
                }
            }

            dist = 2.5f;
            for (var i = 0; i < yTpl.Length; i++)
            {
                if (res[i] <= dist)
                {
                    dist -= res[i];
                }
                else
                {
                    min = i;
                    break;
                }
            }
            dist = 2.5f;
            for (var i = yTpl.Length - 1; i >= 0; i--)
            {
                if (res[i] <= dist)
                {
                    dist -= res[i];
                }
                else
                {
                    max = i + 1;
                    break;
                }
            }

            return minx == -1 || min == -1 || maxx == -1 || max == -1
                ? Rectangle.Empty
                : new Rectangle(minx, min, maxx - minx, max - min);
        }

        /// <summary>
        /// Centre of the box: for example, (2, 1, 6, 4) gives (5, 3); an empty box gives null.
        /// </summary>
        protected PointD getSplitPoint(Rectangle rect)
        {
            var result = rect == Rectangle.Empty
                                ? null
                                : new PointD(rect.Left + (rect.Width / 2.0)
                                           , rect.Top + (rect.Height / 2.0));

            return result;
        }

    }
}
