using System.Drawing;
using System.Drawing.Drawing2D;

namespace BrisaVo.Core.Properties
{
    /// <summary>
    /// The Core's resources: the close-button image and the gamma palette's description format.
    /// </summary>
    internal class Resources
    {
        internal static string GammaPalette_ToString
        {
            get { return "Gamma palette: {0} - {1}"; }
        }

        /// <summary>
        /// 16 x 16 "x" drawn on a transparent background.
        /// </summary>
        internal static Bitmap xbuttonOn
        {
            get
            {
                var bitmap = new Bitmap(16, 16);
                using (var g = Graphics.FromImage(bitmap))
                using (var pen = new Pen(Color.DimGray, 2))
                {
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    g.DrawLine(pen, 4, 4, 11, 11);
                    g.DrawLine(pen, 11, 4, 4, 11);
                }
                return bitmap;
            }
        }
    }
}
