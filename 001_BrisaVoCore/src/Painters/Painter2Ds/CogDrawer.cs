using System;
using System.Drawing;
using BrisaVo.Core.Formula;
using BrisaVo.Core.Models;
using BrisaVo.Core.Visualization;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Painters.Painter2Ds
{
    /// <summary>
    /// Draws the centre of gravity taken from the formula pack: the track of the last
    /// GravityHistoryLength frames into the raster, and a cross for the current frame over the
    /// finished picture.
    /// </summary>
    internal class CogDrawer
    {
        private static readonly int historyColor = Color.Black.ToArgb();
        private static readonly Color markColor = Color.Red;
        private const int markHalfSize = 5;

        private readonly DrawPreferences2D preferences;
        private readonly IFormulaPack formulaPack;

        public CogDrawer(DrawPreferences2D preferences, IFormulaPack formulaPack)
        {
            this.preferences = preferences;
            this.formulaPack = formulaPack;
        }

        /// <summary>
        /// Marks the centres of gravity of the frames before frameNo in the unrotated raster.
        /// </summary>
        public void DrawHistory(int[] buffer, ImageVisiblePars pars, int frameNo)
        {
            int from = Math.Max(0, frameNo - preferences.GravityHistoryLength);
            if (preferences.GravityHistoryLength <= 0 || from >= frameNo)
            {
                return;
            }

            foreach (var formulaFrame in formulaPack.Get(new Range(from, frameNo - 1)))
            {
                Point point;
                if (toRaster(formulaFrame.Cog, pars, out point))
                {
                    buffer[point.Y * pars.VizSize.Width + point.X] = historyColor;
                }
            }
        }

        /// <summary>
        /// Draws a cross at the current centre of gravity into the flipped and rotated picture.
        /// </summary>
        public void Draw(IDataFrame frame, ImageVisiblePars pars, byte[] buffer, int frameNo)
        {
            Point point;
            if (!toRaster(formulaPack.Get(frameNo).Cog, pars, out point))
            {
                return;
            }

            Point screenPoint = toScreen(point, pars.VizSize);
            Size screen = pars.Screen.Size;
            for (int i = -markHalfSize; i <= markHalfSize; i++)
            {
                setPixel(buffer, screen, screenPoint.X + i, screenPoint.Y);
                setPixel(buffer, screen, screenPoint.X, screenPoint.Y + i);
            }
        }

        /// <summary>
        /// Frame cell coordinates to the unrotated raster of the visible part; false when the
        /// point is unknown or outside it.
        /// </summary>
        private bool toRaster(PointD cog, ImageVisiblePars pars, out Point point)
        {
            point = Point.Empty;
            if (double.IsNaN(cog.X) || double.IsNaN(cog.Y))
            {
                return false;
            }

            var visible = pars.VisiblePartOfDataFrame;
            int x = (int)((cog.X - visible.X + 0.5) / visible.Width * pars.VizSize.Width);
            int y = (int)((cog.Y - visible.Y + 0.5) / visible.Height * pars.VizSize.Height);
            if (x < 0 || y < 0 || x >= pars.VizSize.Width || y >= pars.VizSize.Height)
            {
                return false;
            }

            point = new Point(x, y);
            return true;
        }

        /// <summary>
        /// Applies the flip and rotation FrameRasterizer2D gives the raster.
        /// </summary>
        private Point toScreen(Point p, Size size)
        {
            int x = preferences.Flip ? size.Width - p.X - 1 : p.X;
            switch (preferences.RotateDegree)
            {
                case 90:
                    return new Point(size.Height - p.Y - 1, x);
                case 180:
                    return new Point(size.Width - x - 1, size.Height - p.Y - 1);
                case 270:
                    return new Point(p.Y, size.Width - x - 1);
                default:
                    return new Point(x, p.Y);
            }
        }

        private static void setPixel(byte[] buffer, Size screen, int x, int y)
        {
            if (x < 0 || y < 0 || x >= screen.Width || y >= screen.Height)
            {
                return;
            }
            int pos = (y * screen.Width + x) * 4;
            buffer[pos] = markColor.B;
            buffer[pos + 1] = markColor.G;
            buffer[pos + 2] = markColor.R;
            buffer[pos + 3] = markColor.A;
        }
    }
}
