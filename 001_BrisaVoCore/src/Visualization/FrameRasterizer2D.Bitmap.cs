/*
 * Produces the 2D pressure map as a bitmap. rasterizeToBitmap has the frame drawn into an int
 * buffer at the unrotated size, flipped and rotated, and then copied into a locked 32-bit bitmap.
 * addGrid maps zoomed raw values to palette colours and overlays cell borders, limited to cells
 * inside the mask when there is one.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Visualization
{
    internal partial class FrameRasterizer2D
    {
        /// <summary>
        /// Rasterizes the frame at the given unrotated size and returns it flipped and rotated as
        /// a 32-bit bitmap.
        /// </summary>
        public static Bitmap rasterizeToBitmap(IDataFrame frame,
                                               DrawPreferences2D settings,
                                               Size fSize,
                                               ColorPalette palette,
                                               FrameMask mask)
        {
            var temp2 = new int[ fSize.Height * fSize.Width ];
            rasterizeWoFlipAndRotate(frame, settings, palette, temp2, fSize, mask);
            var temp = rasterizeFlipAndRotate(temp2, fSize.Width, fSize.Height, settings);

            // Quarter turns swap the sides: a 200 x 100 raster rotated by 90 or 270 degrees gives
            // a 100 x 200 bitmap.
            var size = settings.RotateDegree % 180 == 0 ? fSize : new Size(fSize.Height, fSize.Width);
            var bitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
            var data = bitmap.LockBits(new Rectangle(Point.Empty, size), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < size.Height; y++)
            {
                // Rows are copied one at a time because Stride may be wider than Width * 4 bytes;
                // the source offset counts ints, the destination offset counts bytes.
                Marshal.Copy(temp, y * size.Width, data.Scan0 + y * data.Stride, size.Width);
            }
            bitmap.UnlockBits(data);
            // The returned bitmap belongs to the caller, who disposes it.
            return bitmap;
        }

        /// <summary>
        /// Turns the zoomed raw values into palette colours (value / scale is the pressure) and,
        /// when asked, draws the cell borders of the cells inside the mask in the palette's
        /// auxiliary colour.
        /// </summary>
        private static void addGrid(int[] dst,
                                    Size fSize,
                                    Size frameSize,
                                    bool drawGrid,
                                    double scale,
                                    ColorPalette palette,
                                    FrameMask mask)
        {
            for (int i = 0; i < dst.Length; i++)
            {
                dst[ i ] = palette.getArgbColor(dst[ i ] / scale);
            }

            if (!drawGrid)
            {
                return;
            }

            int gridColor = palette.getAuxiliaryColor().ToArgb();
            // stepX is pixels per cell: for a 100 px raster over 8 cells it is 12.5, so x = 25 has
            // cellX 2, and since (int)(2 * 12.5) == 25 it is a column border, while x = 26 is not.
            double stepX = (double) fSize.Width / frameSize.Width;
            double stepY = (double) fSize.Height / frameSize.Height;
            for (int y = 0; y < fSize.Height; y++)
            {
                int cellY = (int) (y / stepY);
                // A border is the first pixel of a cell; the bound checks keep cell indexes inside
                // the frame before mask.Get is asked.
                bool rowBorder = cellY < frameSize.Height && (int) (cellY * stepY) == y;
                for (int x = 0; x < fSize.Width; x++)
                {
                    int cellX = (int) (x / stepX);
                    bool columnBorder = cellX < frameSize.Width && (int) (cellX * stepX) == x;
                    if (( rowBorder || columnBorder ) &&
                        ( mask == null || ( cellX < frameSize.Width && cellY < frameSize.Height && mask.Get(cellX, cellY) ) ))
                    {
                        dst[ y * fSize.Width + x ] = gridColor;
                    }
                }
            }
        }
    }
}
