/*
 * Extension helpers over frames: typed cloning, timestamp difference, a row-by-row visitor, sums
 * of ushort values with or without a mask, and an average built from those sums. All walk the flat
 * array with index y * Width + x, the layout Frame and FrameMask use.
 */
using System;
using System.Drawing;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Extensions
{
    public static class FrameExtension
    {
        /// <summary>
        /// A copy of the frame as the frame type it is, e.g. frame.Clone&lt;ICalibrationFrame&gt;().
        /// </summary>
        public static T Clone<T>(this IDataFrame frame) where T : IDataFrame
        {
            return (T)frame.Clone();
        }

        public static double TimeDiffInSec(this IDataFrame frame, IDataFrame secondFrame)
        {
            double result = DateTimeExtension.DifferenceInSec(frame.TimeStamp, secondFrame.TimeStamp);

            return result;
        }

        public static void ForAll<T>(this IFrame<T> frame, Action<T, Point> action)
        {
            Size size = frame.Size;
            // One Point is reused; as a struct it reaches action by value, so the callback can't
            // disturb the loop.
            Point lp = new Point();
            int num = 0;
            T[] array = frame.GetArray();
            for (lp.Y = 0; lp.Y < size.Height; lp.Y++)
            {
                for (lp.X = 0; lp.X < size.Width; lp.X++)
                {
                    // num runs through the array in row order, so it equals y * Width + x.
                    action(array[num], lp);
                    num++;
                }
            }
        }

        public static int Sum(this IFrame<ushort> frame, FrameMask mask)
        {
            ushort[] array = frame.GetArray();
            bool[] array2 = mask.GetArray();
            int height = frame.Height;
            int width = frame.Width;
            int num = 0;
            // Columns outer, rows inner, but width * j + i still addresses cell (i, j); the mask
            // array must be at least as large as the frame's.
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    if (array2[width * j + i])
                    {
                        num += (int)array[width * j + i];
                    }
                }
            }
            // The int total fits up to about 32768 sensels all at 65535.
            return num;
        }
        
        public static int Sum(this IFrame<ushort> frame)
        {
            ushort[] array = frame.GetArray();
            int height = frame.Height;
            int width = frame.Width;
            int num = 0;
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    num += (int)array[width * j + i];
                }
            }
            return num;
        }

        public static ushort GetAverage(this IDataFrame frame, FrameMask mask)
        {
            if (frame == null)
            {
                return 0;
            }
            IFrame<ushort> values = frame;
            // With a mask only active cells are summed, but the divisor stays the whole frame's
            // Capacity(); Convert.ToUInt16 rounds to nearest with halves to even, e.g. a sum of 10
            // over a capacity of 4 gives 2.5, returned as 2.
            int num = (mask == null) ? values.Sum() : values.Sum(mask);
            return Convert.ToUInt16((double)num / (double)frame.Size.Capacity());
        }

        public static ushort GetAverage(this IDataFrame frame)
        {
            return frame.GetAverage(null);
        }
    }
}
