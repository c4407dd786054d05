// Stand-in for the Touchless SDK's CameraEventArgs (not the real library): one captured frame.
using System;
using System.Drawing;

namespace TouchlessLib
{
    public class CameraEventArgs : EventArgs
    {
        internal CameraEventArgs(Bitmap image)
        {
            Image = image;
        }

        /// <summary>Valid until the camera's next frame.</summary>
        public Bitmap Image { get; }
    }
}
