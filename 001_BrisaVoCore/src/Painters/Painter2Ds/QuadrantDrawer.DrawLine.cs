using System.Drawing;
using System.Windows.Forms;

namespace BrisaVo.Core.Painters.Painter2Ds
{
    internal partial class QuadrantDrawer
    {
        /// <summary>
        /// Draws a one-pixel line from "from" to "to" inclusive, at row "at" when horizontal or at
        /// column "at" when vertical; pixels outside the screen are skipped.
        /// </summary>
        private void DrawLine(int from, int to, int at, Color color, Orientation orientation, ImageVisiblePars visiblePars, byte[] buffer)
        {
            var screen = visiblePars.Screen.Size;
            for (int i = from; i <= to; i++)
            {
                int x = orientation == Orientation.Horizontal ? i : at;
                int y = orientation == Orientation.Horizontal ? at : i;
                if (x < 0 || y < 0 || x >= screen.Width || y >= screen.Height)
                {
                    continue;
                }
                int pos = (y * screen.Width + x) * 4;
                buffer[pos] = color.B;
                buffer[pos + 1] = color.G;
                buffer[pos + 2] = color.R;
                buffer[pos + 3] = color.A;
            }
        }
    }
}
