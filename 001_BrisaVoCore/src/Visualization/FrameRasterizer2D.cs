/*
 * Turns a data frame into a flat, row-major int pixel array of a requested size, in two stages.
 * rasterize allocates a Width×Height buffer and fills it through rasterizeWoFlipAndRotate, which
 * applies the optional Gaussian blur, zooms to the target size and overlays the grid. It then
 * hands that buffer to rasterizeFlipAndRotate, which returns a new mirrored and rotated array.
 * addBorder works on its own, painting a one-pixel frame onto an ARGB bitmap in place.
 */
using System.Drawing;
using System.Drawing.Imaging;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Visualization
{
    /// <summary>
    /// Растеризация кадра в 2D.
    /// </summary>
    internal partial class FrameRasterizer2D
    {
        /// <summary>
        /// Конструктор растеризатора.
        /// </summary>
        public FrameRasterizer2D()
        {
        }

        public static int[] rasterize(Frame frame,
                                      DrawPreferences2D settings,
                                      Size fSize,
                                      ColorPalette palette,
                                      FrameMask mask)
        {
            // The buffer is sized to the output image, not to the frame. Zoom fills it at fSize
            // resolution.
            var temp2 = new int[ fSize.Height * fSize.Width ];

            rasterizeWoFlipAndRotate(frame, settings, palette, temp2, fSize, mask);

            // Rotation runs on the zoomed image. For 90 and 270 the returned array has the same
            // length but is read with width and height swapped.
            var temp = rasterizeFlipAndRotate(temp2, fSize.Width, fSize.Height, settings);
            return temp;
        }

        public static void rasterizeWoFlipAndRotate(IDataFrame frame,
                                                    DrawPreferences2D settings,
                                                    ColorPalette palette,
                                                    int[] dstInt,
                                                    Size fSize,
                                                    FrameMask mask)
        {
            // When blur is on, a new frame of the same size is filled with the smoothed data, and
            // later steps use that frame instead of the input. The mask is passed to the blur only
            // when it is not null.
            if (settings.UseBlur)
            {
                var blurredFrame = new Frame(frame.Size, frame.TimeStamp, frame.GainDelay);

                if (mask == null)
                {
                    new GaussianBlur().ubGaussSmoothing8u(frame, blurredFrame, settings.BlurCoefficient);
                }
                else
                {
                    new GaussianBlur().ubGaussSmoothing8u(frame, blurredFrame, settings.BlurCoefficient, mask);
                }

                // The blur target is created without scale or units, so these are copied over. The
                // grid step below uses frame.Scale.
                blurredFrame.Scale = frame.Scale;
                blurredFrame.Units = frame.Units;

                frame = blurredFrame;
            }

            //Zoom - without flip and rotate
            Zoom.zoom(frame, dstInt, fSize.Height, fSize.Width, settings.UseInterpolation, mask);

            // The source frame size is passed along with the output size so the grid can map frame
            // coordinates onto the zoomed image. settings.DrawGrid controls whether anything is
            // drawn.
            addGrid(dstInt,
                    fSize,
                    new Size(frame.Width, frame.Height),
                    settings.DrawGrid,
                    frame.Scale,
                    palette,
                    mask);
        }

        /// <summary>
        /// Отражение и поворот растра согласно настройкам.
        /// </summary>
        internal static int[] rasterizeFlipAndRotate(int[] src, int width, int height, DrawPreferences2D settings)
        {
            var dst = new int[ height * width ];

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Mirroring is applied before rotation: with Flip on, output column x takes
                    // source column width-1-x.
                    int value = src[ y * width + ( settings.Flip ? width - x - 1 : x ) ];

                    // Only 0, 90, 180 and 270 have branches. Any other value would leave the pixel
                    // at 0, but the RotateDegree setter keeps the angle in that set.
                    switch (settings.RotateDegree)
                    {
                        case 0:
                            dst[ y * width + x ] = value;
                            break;
                        case 90:
                            // The output rows are height wide. With width 4 and height 3, source
                            // (x=0, y=0) goes to index 0*3+2 = 2, the end of the first row, so the
                            // image turns clockwise.
                            dst[ x * height + ( height - y - 1 ) ] = value;
                            break;
                        case 180:
                            dst[ ( height - y - 1 ) * width + ( width - x - 1 ) ] = value;
                            break;
                        case 270:
                            // With width 4 and height 3, source (x=0, y=0) goes to index 3*3+0 =
                            // 9, the first pixel of the last output row.
                            dst[ ( width - x - 1 ) * height + y ] = value;
                            break;
                    }
                }
            }

            return dst;
        }

        public static void addBorder(Bitmap cur, Color color)
        {
            // The whole bitmap is locked as 32-bit ARGB, so each pixel is one int.
            var data = cur.LockBits(new Rectangle(0, 0, cur.Width, cur.Height),
                                    ImageLockMode.WriteOnly,
                                    PixelFormat.Format32bppArgb);
            unsafe
            {
                // Stride is in bytes, so Stride >> 2 gives ints per row. The width alone would be
                // wrong if rows were padded.
                var ptr = (int*) data.Scan0;
                // Paints the top row and the bottom row.
                for (int x = 0; x < cur.Width; x++)
                {
                    ptr[ x ] = color.ToArgb();
                    ptr[ ( cur.Height - 1 ) * ( data.Stride >> 2 ) + x ] = color.ToArgb();
                }

                // Paints the left column and the right column, so the corners are written twice
                // with the same color.
                for (int y = 0; y < cur.Height; y++)
                {
                    ptr[ y * ( data.Stride >> 2 ) ] = color.ToArgb();
                    ptr[ y * ( data.Stride >> 2 ) + cur.Width - 1 ] = color.ToArgb();
                }
            }
            // Unlocking writes the changes back to the bitmap. It must follow every write through
            // ptr.
            cur.UnlockBits(data);
        }
    }
}
