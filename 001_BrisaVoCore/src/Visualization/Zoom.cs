using System;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Visualization
{
    /// <summary>
    /// Scales a frame's raw values up to a raster of the requested size. Cells outside the mask
    /// give 0.
    /// </summary>
    internal class Zoom
    {
        /// <summary>
        /// Fills dst (height rows of width values) from the frame: each raster point takes the
        /// nearest cell, or with interpolation a bilinear mix of the four cells around it.
        /// </summary>
        public static void zoom(IDataFrame frame, int[] dst, int height, int width, bool useInterpolation, FrameMask mask)
        {
            int frameWidth = frame.Width;
            int frameHeight = frame.Height;
            double stepX = (double)frameWidth / width;
            double stepY = (double)frameHeight / height;

            for (int y = 0; y < height; y++)
            {
                int cellY = Math.Min((int)(y * stepY), frameHeight - 1);
                double fy = (y + 0.5) * stepY - 0.5;
                for (int x = 0; x < width; x++)
                {
                    int cellX = Math.Min((int)(x * stepX), frameWidth - 1);
                    int value;
                    if (mask != null && !mask.Get(cellX, cellY))
                    {
                        value = 0;
                    }
                    else if (!useInterpolation)
                    {
                        value = frame.Get(cellX, cellY);
                    }
                    else
                    {
                        value = interpolate(frame, mask, (x + 0.5) * stepX - 0.5, fy);
                    }
                    dst[y * width + x] = value;
                }
            }
        }

        private static int interpolate(IDataFrame frame, FrameMask mask, double fx, double fy)
        {
            fx = Math.Max(0, Math.Min(fx, frame.Width - 1));
            fy = Math.Max(0, Math.Min(fy, frame.Height - 1));
            int x0 = (int)fx;
            int y0 = (int)fy;
            int x1 = Math.Min(x0 + 1, frame.Width - 1);
            int y1 = Math.Min(y0 + 1, frame.Height - 1);
            double dx = fx - x0;
            double dy = fy - y0;

            double top = get(frame, mask, x0, y0) * (1 - dx) + get(frame, mask, x1, y0) * dx;
            double bottom = get(frame, mask, x0, y1) * (1 - dx) + get(frame, mask, x1, y1) * dx;
            return (int)(top * (1 - dy) + bottom * dy + 0.5);
        }

        private static int get(IDataFrame frame, FrameMask mask, int x, int y)
        {
            return mask == null || mask.Get(x, y) ? frame.Get(x, y) : 0;
        }
    }
}
