/*
 * Renders report pictures as JPEG files in the temporary folder. One constructor rasterises a data
 * frame as a 2D image, and the other draws a strip of coloured, labelled bars. Both constructors
 * first save a BMP, then toJPG re-encodes it as JPEG and deletes the BMP, and the constructor then
 * points imageFile2D or imageFileHg at the .JPG path. Callers read those fields after
 * construction; no shown code sets the Image property. The file names are fixed, so each new
 * instance overwrites the pictures written by an earlier one.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using BrisaVo.Core.Visualization;
using ColorPalette = BrisaVo.Core.Visualization.ColorPalette;
using BrisaVo.SDK.Models;
using BrisaVo.Core;
using System.Windows.Forms;

namespace BrisaVo.Core.Tools
{
    public class ReportImage
    {
        /// <summary>
        /// Path of the 2D picture; the 2D constructor changes it from .bmp to .JPG after
        /// conversion.
        /// </summary>
        public string imageFile2D = System.IO.Path.GetTempPath() + "BrisaVo_image1.bmp";
        public string imageFileHg = System.IO.Path.GetTempPath() + "BrisaVo_image2.bmp";
        public ReportImage(IDataFrame frm, DrawPreferences2D _drawPreferences2D, ColorPalette palette)
        {
            
            imageFile2D = System.IO.Path.GetTempPath() + "BrisaVo_image1.bmp";
            imageFileHg = System.IO.Path.GetTempPath() + "BrisaVo_image2.bmp";

            DrawPreferences2D drawPreferences2D =
               (DrawPreferences2D)_drawPreferences2D.CloneSettings();
            Bitmap bmp;
            Stream stream;
            Frame refFrame = new Frame(frm.Size, frm.TimeStamp, frm.GainDelay);
            GaussianBlur gb = new GaussianBlur();
            gb.ubGaussSmoothing8u(frm, refFrame, drawPreferences2D.BlurCoefficient);
            int x;
            // The output width is fixed at 1690 px.
            x = 1690;
            int z;
            // For a non-square frame the height is Height times the whole-number ratio 1690 /
            // Width. A frame 32 wide and 64 high gives proportion 52 and a 1690 x 3328 image. A
            // square frame is drawn at 1690 x 1690.
            if (frm.Width != frm.Height)
            {
                int proportion = x / frm.Width;
                z = frm.Height * proportion;
            } else{
                z = x;
            }
            bmp = FrameRasterizer2D.rasterizeToBitmap(frm, drawPreferences2D, new Size(x, z),
            palette, null);
            // The stream is closed before Image.FromFile opens the same file.
            stream = File.OpenWrite(imageFile2D);
            bmp.Save(stream, ImageFormat.Bmp);
            stream.Close();
            // Quality is 90, and isReplace true makes toJPG delete the .bmp after conversion.
            toJPG(System.Drawing.Image.FromFile(imageFile2D), 90, imageFile2D.Replace(".bmp", ".JPG"), true);
            imageFile2D = imageFile2D.Replace(".bmp", ".JPG");
         }
        public ReportImage(double minPress, double maxPress, HistogramPreferences _drawPrefs, ColorPalette palette, int width, int height)
        {
            
            HistogramPreferences drawPrefs =
               (HistogramPreferences)_drawPrefs.CloneSettings();
            int x;
            // At most 10 bars are drawn, whatever BarsQt asks for.
            x = drawPrefs.BarsQt > 10 ? 10 : drawPrefs.BarsQt;
            Bitmap bmpRed;
            // Width is cut down to a multiple of the bar count so the bars fill it exactly. For
            // example, 305 px with 10 bars becomes 300 px with 30 px bars.
            if (width % x > 0)
            {
                width -= width%x;
            }

            bmpRed = new Bitmap(width, height);
            Pen p_white = new Pen(Color.White, 0.5f);
            Font subsectionFont = new Font("Arial", 7.25f, FontStyle.Regular, GraphicsUnit.Point);
            using (Graphics g = Graphics.FromImage(bmpRed))
            {
                for (int i = 0; i < x; i++)
                {
                    // This simplifies to width / x * i, the left edge of bar i; bar 2 of 30 px
                    // bars starts at 60.
                    int curXPos = width - (width - width / x * i);
                    int curWidth = width / x;
                    // Bar 0 is coloured at minPress and bar i at (i + 0.5) steps of (maxPress -
                    // minPress) / x above it: with range 0..10 and 10 bars, bar 2 uses 2.5 while
                    // its label reads 2.000.
                    double pressure = minPress + (i == 0 ? 0 : (i + 0.5) * ((maxPress - minPress) / x));
                    // The label shows the lower bound of the bar's range to three decimals.
                    string subsectionPress = (minPress + (maxPress - minPress) * i / x).ToString("F3");
                    using (SolidBrush brs = new SolidBrush(Color.FromArgb(palette.getArgbColor(pressure))))
                    {
                        g.DrawRectangle(p_white, curXPos, 0, curWidth, height);
                        // The fill is inset half a pixel on every side so the 0.5 px white outline
                        // drawn just before it stays visible.
                        g.FillRectangle(brs, curXPos + 0.5f, 0.5f, curWidth - 1.0f, height - 1.0f);
                        System.Diagnostics.Debug.Print("if histogram colors are not within frame (center), increment from 'curXPos, 0, curWidth, height)' to " + "color: " + palette.getArgbColor(pressure).ToString() + ", " + 
                            (curXPos + 0.5f) + ", " + 0.5f + ", " + (curWidth - 1.0f) + ", " + (height - 1.0f));
                        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                        g.DrawString(subsectionPress, subsectionFont, Brushes.Black, new PointF(curXPos + 5, 1.5f));
                    }
                }
            }
            using (Stream stream = File.OpenWrite(imageFileHg))
            {
                bmpRed.Save(stream, ImageFormat.Bmp);
                stream.Close();
            }
            // The histogram strip is saved at quality 100.
            toJPG(System.Drawing.Image.FromFile(imageFileHg), 100, imageFileHg.Replace(".bmp", ".JPG"), true);
            imageFileHg = imageFileHg.Replace(".bmp", ".JPG");
        }
        public byte[] Image { get; set; }


        //Save image with Compression Quality

        //quality should be in the range 0 to 100, with 100 being the best quality

        void toJPG(Image img, int quality, string file, bool isReplace)
        {
                // Encodes img as JPEG with the first installed encoder whose MIME type is
                // image/jpeg, then disposes img. Disposing img releases the file Image.FromFile
                // opened, so the BMP can be deleted. The BMP path is rebuilt by swapping .JPG back
                // to .bmp. Any exception is caught here and not passed on to the caller.
                try
                {
                    
                    ImageCodecInfo imageCodec = null;

                    EncoderParameter parameter = new EncoderParameter(
                      System.Drawing.Imaging.Encoder.Quality, (long)quality);

                    
                    ImageCodecInfo[] imageCodecs =
                      ImageCodecInfo.GetImageEncoders();

                    EncoderParameters parameters = new EncoderParameters(1);
                    parameters.Param[0] = parameter;

                    for (int i = 0; i < imageCodecs.Length; i++)
                        if (imageCodecs[i].MimeType == "image/jpeg")
                        {
                            imageCodec = imageCodecs[i];
                            break;
                        }

                    // If no JPEG encoder is found, nothing is written, but img is still disposed
                    // and the BMP still deleted.
                    if (imageCodec != null)
                        img.Save(file, imageCodec, parameters);

                    img.Dispose();
                    if (isReplace)
                        File.Delete(file.Replace(".JPG", ".bmp"));

                }
                catch (Exception) { }
        }

    }
}
