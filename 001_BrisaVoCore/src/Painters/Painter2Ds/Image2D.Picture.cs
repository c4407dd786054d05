using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using BrisaVo.Core.Visualization;

namespace BrisaVo.Core.Painters.Painter2Ds
{
    internal partial class Image2D
    {
        /// <summary>
        /// Flips and rotates the drawn raster as the preferences say and returns it as 32-bit
        /// pixels (4 bytes each, rows of the screen width).
        /// </summary>
        private byte[] toByteArray(DrawPreferences2D pars, int[] bytes, Size vizSize)
        {
            int[] rotated = FrameRasterizer2D.rasterizeFlipAndRotate(bytes, vizSize.Width, vizSize.Height, pars);
            byte[] buffer = new byte[rotated.Length * 4];
            Buffer.BlockCopy(rotated, 0, buffer, 0, buffer.Length);
            return buffer;
        }

        /// <summary>
        /// Puts the drawn pixels at the visible part's place in a bitmap reaching to its far
        /// corner, so the canvas can draw it at its own origin.
        /// </summary>
        private Bitmap fillPicture(ImageVisiblePars pars)
        {
            Rectangle screen = pars.Screen;
            Bitmap bitmap = new Bitmap(Math.Max(1, screen.Right), Math.Max(1, screen.Bottom), PixelFormat.Format32bppArgb);
            if (screen.Width > 0 && screen.Height > 0)
            {
                BitmapData data = bitmap.LockBits(screen, ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                int rowLength = screen.Width * 4;
                for (int y = 0; y < screen.Height; y++)
                {
                    Marshal.Copy(pars.Buffer, y * rowLength, data.Scan0 + y * data.Stride, rowLength);
                }
                bitmap.UnlockBits(data);
            }

            return bitmap;
        }
    }
}
