using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace BrisaVo.Core.Painters.Painter2Ds
{
    public class Paint2DOutput : Control
    {
        private Bitmap _bitmap;
        public Paint2DOutput()
        {
            // Double buffering avoids flicker when a new frame is shown.
            DoubleBuffered = true;
        }

        /// <summary>
        /// Raises the Paint event.
        /// </summary>
        /// <param name="e">A PaintEventArgs that contains the event data.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            
            //
            // If Bitmap is Null, paint the Panel Normally
            //
            if (_bitmap == null)
            {
                // With no frame shown yet, only the default control painting happens.
                base.OnPaint(e);
                return;
            }

            //
            // Else, paint the Bitmap
            //
            Graphics g = e.Graphics;

            //
            // Set some properties to our graphics object
            //
            g.CompositingMode = CompositingMode.SourceCopy;
            // Nearest-neighbour sampling keeps frame pixels unblended if the drawing is scaled.
            g.InterpolationMode = InterpolationMode.NearestNeighbor;
            
            //
            // Finally draw our final image
            //
            g.DrawImage(_bitmap, 0, 0);
        }

        /// <summary>
        /// Calls the Invalidate method.
        /// </summary>
        internal void Show(Bitmap map)
        {
            // Stores a reference to the caller's bitmap, not a copy; it is drawn on every later
            // repaint until the next call.
            _bitmap = map;
            Invalidate();
        }
    }
}
