/*
 * A disposable camera with a name, frame rate and capture size. Start takes a callback that
 * receives Bitmaps, Stop is its counterpart, and a properties dialog can be shown over a WinForms
 * control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BrisaVo.Core.Video
{
    public interface ICamera : IDisposable
    {
        string Name { get; }

        int Fps { get; set; }

        Size CaptureSize { get; set; }

        void ShowPropertiesDialog(Control parentForm);

        void Start(Action<Bitmap> captureAction);

        void Stop();
    }
}
