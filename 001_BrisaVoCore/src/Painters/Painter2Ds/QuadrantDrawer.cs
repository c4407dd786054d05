/*
 * Draws quadrant split lines and per-quadrant percentage labels onto raster buffers for a 2D frame
 * view. DrawQuadrantLines computes statistics for the original frame, stores them in frameStat,
 * and paints a red vertical and horizontal line through the chosen split point into an int pixel
 * buffer. DrawQuadrants later reads that stored frameStat, so DrawQuadrantLines must have run
 * first. DrawQuadrants then draws four boxes in the screen corners of a byte buffer and centers
 * each quadrant's percentage in them using the view's glyph alphabet.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using BrisaVo.Core.Visualization;
using IDataFrame = BrisaVo.SDK.Models.IDataFrame;
using BrisaVo.SDK.Models;
using BrisaVo.Core.FrameStats;

namespace BrisaVo.Core.Painters.Painter2Ds
{
    internal partial class QuadrantDrawer
    {
        /// <summary>
        /// Written by DrawQuadrantLines and read by DrawQuadrants; it holds the statistics of the
        /// last original frame passed in.
        /// </summary>
        private FrameStat frameStat;
        private static readonly Color _lineColor = Color.White;
        private static readonly Color _gridColor = Color.Black;
        /// <summary>
        /// Corner label box size; with the 15-pixel margin used throughout, the top-left box spans
        /// columns 15..78 and rows 15..36 inclusive.
        /// </summary>
        private static readonly Size _numberSize = new Size(64, 22);

        public void DrawQuadrantLines(DrawPreferences2D settings, IDataFrame originalFrame, IDataFrame reduceFrame, ImageVisiblePars visiblePars, int[] buffer)
        {
            if (!settings.DrawQuadrants)
                return;

            frameStat = new FrameStatCalculator().Calc(originalFrame);

            // Any other SplitPoint value draws no lines, although frameStat has already been
            // refreshed above.
            switch (settings.SplitPoint)
            {
                // Only the center-of-gravity split passes a 0.5 compensation; the other two cases
                // pass 0.
                case QuadrantsSplitPoint.CenterOfGravity:
                    CalcDrawQuadrantLines(frameStat.CenterOfGravityQuadrants.SplitPoint,
                        0.5, reduceFrame, visiblePars, buffer);
                    break;

                case QuadrantsSplitPoint.Box:
                    CalcDrawQuadrantLines(frameStat.BoxAlgorithmQuadrants.SplitPoint,
                        0, reduceFrame, visiblePars, buffer);
                    break;

                case QuadrantsSplitPoint.DeviceCenter:
                    CalcDrawQuadrantLines(frameStat.CenterOfDeviceQuadrants.SplitPoint,
                        0, reduceFrame, visiblePars, buffer);
                    break;
            }
        }

        /// <summary>
        /// Maps the split point from data-frame coordinates into VizSize pixels, then writes red
        /// across a full column and a full row of the row-major buffer, whose stride is
        /// VizSize.Width.
        /// </summary>
        private void CalcDrawQuadrantLines(PointD bSplitPoint, double splitCompensation, IDataFrame reduceFrame, ImageVisiblePars visiblePars, int[] buffer)
        {
            var color = Color.Red.ToArgb();

            // A NaN coordinate falls back to the frame's middle; with width 100 and compensation
            // 0.5 this gives 49.5, and adding the compensation back below yields 50.
            if (double.IsNaN(bSplitPoint.X) || double.IsNaN(bSplitPoint.Y))
                bSplitPoint = new PointD(visiblePars.SizeOfDataFrame.Width / 2.0 - splitCompensation, visiblePars.SizeOfDataFrame.Height / 2.0 - splitCompensation);

            // Runs exactly once with step 0; step is added to both pixel positions.
            for (var step = 0; step <= 0; step++)
            {
                // Example: split X 100, visible left 50, compensation 0, reduceFrame width 200,
                // VizSize width 400 gives X 50 and virtX (50/200)*400 = 100.
                var X = bSplitPoint.X - visiblePars.VisiblePartOfDataFrame.X +
                          splitCompensation;
                var virtX = (int)((X / reduceFrame.Width) * visiblePars.VizSize.Width) + step;
                // The column is painted only when the split lies strictly inside the visible
                // part's horizontal range and the pixel column is not negative.
                if (bSplitPoint.X > visiblePars.VisiblePartOfDataFrame.Left &&
                    bSplitPoint.X < visiblePars.VisiblePartOfDataFrame.Right &&
                    virtX >= 0)
                    for (var i = 0; i < visiblePars.VizSize.Height; i++)
                        buffer[i * visiblePars.VizSize.Width + virtX] = color;

                var Y = bSplitPoint.Y - visiblePars.VisiblePartOfDataFrame.Y +
                          splitCompensation;
                var tmpvirtY = (int)((Y / reduceFrame.Height) * visiblePars.VizSize.Height) + step;
                // virtY is the buffer offset of the row's first pixel, not a row index.
                var virtY = tmpvirtY * visiblePars.VizSize.Width;

                if (bSplitPoint.Y > visiblePars.VisiblePartOfDataFrame.Top &&
                    bSplitPoint.Y < visiblePars.VisiblePartOfDataFrame.Bottom &&
                    virtY >= 0)
                    for (var j = 0; j < visiblePars.VizSize.Width; j++)
                        buffer[virtY + j] = color;
            }
        }

        /// <summary>
        /// Returns early when the preference is off or the view is too small for two label boxes
        /// per axis.
        /// </summary>
        public void DrawQuadrants(ImageVisiblePars visiblePars, byte[] buffer, DrawPreferences2D preferences)
        {
            if (!preferences.DrawQuadrants)
                return;

            // Needs room for two 15-pixel margins plus two boxes: with 22x64 boxes, height must
            // exceed 74 and width 158; at 90 or 270 degrees the width is tested against 74 and the
            // height against 158.
            if ((preferences.RotateDegree == 90 || preferences.RotateDegree == 270)
                 ? 2 * (15 + _numberSize.Height) >= visiblePars.VizSize.Width || 2 * (15 + _numberSize.Width) >= visiblePars.VizSize.Height
                 : 2 * (15 + _numberSize.Height) >= visiblePars.VizSize.Height || 2 * (15 + _numberSize.Width) >= visiblePars.VizSize.Width)
                return;

            // Other SplitPoint values throw; the chosen quadrant set is adjusted by the Flip and
            // RotateDegree preferences before labels are placed.
            var quadrants = (preferences.SplitPoint == QuadrantsSplitPoint.CenterOfGravity
                  ? frameStat.CenterOfGravityQuadrants
                  : preferences.SplitPoint == QuadrantsSplitPoint.Box
                        ? frameStat.BoxAlgorithmQuadrants
                        : preferences.SplitPoint == QuadrantsSplitPoint.DeviceCenter
                          ? frameStat.CenterOfDeviceQuadrants
                          : throw new ArgumentOutOfRangeException(nameof(preferences)))
                .ApplyFlipAndRotation(preferences.Flip, preferences.RotateDegree);

            // The black grid color goes into the lineColor parameter and white into fillColor, so
            // boxes are white with black edges.
            DrawAllQuadColor(_numberSize, visiblePars, buffer, _gridColor, _lineColor);

            // Label positions use Screen.Size, while the size check above used VizSize.
            var visSize = visiblePars.Screen.Size;
            // Q1 goes top-left, Q2 top-right, Q3 bottom-left and Q4 bottom-right; each start is 3
            // pixels right of and 3 above the box corner before DrawPercent centers it.
            DrawPercent(buffer, visSize, 15 + 3, 15 - 3, _numberSize, quadrants.Q1Percent.ToString(CultureInfo.InvariantCulture), 14, visiblePars);
            DrawPercent(buffer, visSize, visSize.Width - _numberSize.Width - 15 + 3, 15 - 3, _numberSize, quadrants.Q2Percent.ToString(CultureInfo.InvariantCulture), 14, visiblePars);
            DrawPercent(buffer, visSize, 15 + 3, visSize.Height - _numberSize.Height - 15 - 3, _numberSize, quadrants.Q3Percent.ToString(CultureInfo.InvariantCulture), 14, visiblePars);
            DrawPercent(buffer, visSize, visSize.Width - _numberSize.Width - 15 + 3, visSize.Height - _numberSize.Height - 15 - 3, _numberSize, quadrants.Q4Percent.ToString(CultureInfo.InvariantCulture), 14, visiblePars);
        }

        private void DrawPercent(byte[] buffer, Size visSize, int x, int y, Size size, string text, int fontSize, ImageVisiblePars visiblePars)
        {
            var alphabet = visiblePars.Alphabet;
            // For layout, every character except the percent glyph at index 10 is assumed to be as
            // wide as alphabet[0].
            var symbolWidth = alphabet[0].getWidth();

            int textWidth;
            var percentSymbol = alphabet[10];
            var percentWidth = percentSymbol.getWidth();
            // Only one percent sign is counted, whatever the text holds.
            if (text.Contains("%"))
                textWidth = ((text.Length - 1) * symbolWidth) + percentWidth;
            else
                textWidth = text.Length * symbolWidth;

            // Text that would not fit inside the box is not drawn at all.
            if (textWidth >= size.Width)
                return;

            // Example: "25" with 8-pixel glyphs is 16 wide, so x moves (64-16)/2 = 24 right, and y
            // moves (22-14)/2 = 4 down.
            x += (size.Width - textWidth) / 2;
            y += (size.Height - fontSize) / 2;

            foreach (var ch in text)
            {
                var alphabetInd = Symbol.getAlphabetInd(ch);
                var symbol = alphabet[alphabetInd];
                symbol.PrintSymbol(buffer, visSize.Width, visSize.Height, x, y);
                // The pen advances by each glyph's own width, which may differ from the estimate
                // used for centering.
                x += symbol.getWidth();
            }
        }

        /// <summary>
        /// Fills the inclusive rectangle one horizontal row at a time, passing the column range and
        /// row i; nothing is drawn when start.Y exceeds end.Y.
        /// </summary>
        private void DrawLine(Point start, Point end, Color color, ImageVisiblePars visiblePars, byte[] buffer)
        {
            for (int i = start.Y; i <= end.Y; i++)
            {
                DrawLine(start.X, end.X, i, color, Orientation.Horizontal, visiblePars,
                    buffer);
            }
        }

        /// <summary>
        /// lineColor draws edges and fillColor draws box interiors, in quadrant order one to four.
        /// </summary>
        private void DrawAllQuadColor(Size numberSize, ImageVisiblePars visiblePars, byte[] buffer, Color lineColor, Color fillColor)
        {
            DrawFirstQuad(lineColor, fillColor, numberSize, visiblePars, buffer);
            DrawSecondQuad(lineColor, fillColor, numberSize, visiblePars, buffer);
            DrawThirdQuad(lineColor, fillColor, numberSize, visiblePars, buffer);
            DrawFourthQuad(lineColor, fillColor, numberSize, visiblePars, buffer);
        }

        private void DrawFirstQuad(Color lineColor, Color fillColor, Size numberSize,
            ImageVisiblePars visiblePars, byte[] buffer)
        {
            // The interior is filled first so the four edges drawn next stay on top.
            DrawLine(new Point(15, 15), new Point(15 + numberSize.Width - 1, 15 + numberSize.Height - 1), fillColor, visiblePars, buffer);

            // This overload takes a start and end coordinate followed by the fixed coordinate;
            // here rows 15..36 at column 15.
            DrawLine(15, 15 + numberSize.Height - 1, 15, lineColor, Orientation.Vertical,
                visiblePars, buffer);

            DrawLine(15, 15 + numberSize.Height - 1, 15 + numberSize.Width - 1, lineColor, Orientation.Vertical, visiblePars, buffer);

            DrawLine(15, 15 + numberSize.Width - 1, 15, lineColor, Orientation.Horizontal, visiblePars, buffer);

            DrawLine(15, 15 + numberSize.Width - 1, 15 + numberSize.Height - 1, lineColor, Orientation.Horizontal,
                visiblePars, buffer);
        }

        private void DrawSecondQuad(Color lineColor, Color fillColor, Size numberSize, ImageVisiblePars visiblePars, byte[] buffer)
        {
            var screenWidth = visiblePars.Screen.Width;
            // Example with screen width 800: the box fills columns 722..785 and rows 15..36.
            DrawLine(new Point(screenWidth - 15 - (numberSize.Width - 1), 15), new Point(screenWidth - 15, 15 + numberSize.Height - 1), fillColor, visiblePars, buffer);

            DrawLine(15, 15 + numberSize.Height - 1, screenWidth - (15 + numberSize.Width - 1),
                lineColor, Orientation.Vertical, visiblePars, buffer);

            DrawLine(15, 15 + numberSize.Height - 1, screenWidth - 15 - 1, lineColor,
                Orientation.Vertical, visiblePars, buffer);

            DrawLine(screenWidth - (15 + numberSize.Width - 1), screenWidth - 15, 15, lineColor,
                Orientation.Horizontal,
                visiblePars, buffer);

            DrawLine(screenWidth - (15 + numberSize.Width - 1), screenWidth - 15, 15 + numberSize.Height - 1,
                lineColor, Orientation.Horizontal, visiblePars, buffer);
        }

        private void DrawThirdQuad(Color lineColor, Color fillColor, Size numberSize,
            ImageVisiblePars visiblePars, byte[] buffer)
        {
            var screenSize = visiblePars.Screen.Size;
            // Example with screen height 600: the box fills rows 564..585 and columns 15..78.
            DrawLine(new Point(15, screenSize.Height - (15 + numberSize.Height - 1)),
                new Point(15 + numberSize.Width - 1, screenSize.Height - 15), fillColor, visiblePars, buffer);

            DrawLine(screenSize.Height - (15 + numberSize.Height - 1), screenSize.Height - 15, 15, lineColor,
                Orientation.Vertical, visiblePars, buffer);

            DrawLine(screenSize.Height - (15 + numberSize.Height - 1), screenSize.Height - 15,
                15 + (numberSize.Width - 1), lineColor, Orientation.Vertical, visiblePars, buffer);

            DrawLine(15, 15 + numberSize.Width - 1, screenSize.Height - (15 + numberSize.Height - 1),
                lineColor, Orientation.Horizontal, visiblePars, buffer);

            DrawLine(15, 15 + numberSize.Width - 1, screenSize.Height - 15,
                lineColor, Orientation.Horizontal, visiblePars, buffer);
        }

        private void DrawFourthQuad(Color lineColor, Color fillColor, Size numberSize,
            ImageVisiblePars visiblePars, byte[] buffer)
        {
            var screen = visiblePars.Screen.Size;
            // Mirrors the first box into the bottom-right corner: columns Width-78..Width-15 and
            // rows Height-36..Height-15.
            DrawLine(
                new Point(screen.Width - (15 + numberSize.Width - 1),
                    screen.Height - (15 + numberSize.Height - 1)),
                new Point(screen.Width - 15, screen.Height - 15), fillColor, visiblePars, buffer);

            DrawLine(screen.Height - (15 + numberSize.Height - 1), screen.Height - 15,
                screen.Width - (15 + numberSize.Width - 1), lineColor, Orientation.Vertical, visiblePars, buffer);

            DrawLine(screen.Height - (15 + numberSize.Height - 1), screen.Height - 15, screen.Width - 15, lineColor,
                Orientation.Vertical, visiblePars, buffer);

            DrawLine(screen.Width - (15 + numberSize.Width - 1), screen.Width - 15,
                screen.Height - (15 + numberSize.Height - 1), lineColor, Orientation.Horizontal, visiblePars, buffer);

            DrawLine(screen.Width - (15 + numberSize.Width - 1), screen.Width - 15, screen.Height - 15, lineColor,
                Orientation.Horizontal, visiblePars, buffer);
        }
    }
}
