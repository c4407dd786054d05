// Stand-in for the Touchless SDK's Camera (a webcam; not the real library). While started it
// raises OnImageCaptured Fps times a second with a generated frame of CaptureWidth x CaptureHeight:
// a gradient that moves with each frame, and the camera's name and frame number. A camera held by
// one manager cannot be started by another until it is stopped.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Threading.Timer;

namespace TouchlessLib
{
    public class Camera
    {
        private static readonly HashSet<string> Busy = new HashSet<string>();
        private readonly string _name;
        private readonly object _tick = new object();
        private Timer _timer;
        private Bitmap _last;
        private long _frame;
        private int _fps = 30;

        internal Camera(string name)
        {
            _name = name;
        }

        public event EventHandler<CameraEventArgs> OnImageCaptured;

        public int CaptureWidth { get; set; } = 320;

        public int CaptureHeight { get; set; } = 240;

        public int Fps
        {
            get => _fps;
            set
            {
                _fps = value;
                _timer?.Change(0, Period);
            }
        }

        private int Period => 1000 / Math.Max(1, _fps);

        /// <summary>Shows the stand-in camera's settings; it has no driver page to open.</summary>
        public void ShowPropertiesDialog(IntPtr hwnd)
        {
            MessageBox.Show(new Owner(hwnd), $"{_name}: {CaptureWidth} x {CaptureHeight} at {Fps} fps (generated frames).", _name);
        }

        public override string ToString() => _name;

        internal void Start()
        {
            if (CaptureWidth <= 0 || CaptureHeight <= 0 || Fps <= 0)
            {
                throw new InvalidOperationException($"Unable to start camera. Invalid capture settings {CaptureWidth} x {CaptureHeight} at {Fps} fps.");
            }

            lock (Busy)
            {
                if (!Busy.Add(_name))
                {
                    throw new InvalidOperationException($"Unable to start camera. {_name} is in use.");
                }
            }

            _timer = new Timer(Capture, null, 0, Period);
        }

        internal void Stop()
        {
            _timer?.Dispose();
            _timer = null;
            lock (Busy)
            {
                Busy.Remove(_name);
            }
        }

        private void Capture(object state)
        {
            // A tick that comes while the previous frame is still being handled is skipped.
            if (!Monitor.TryEnter(_tick))
            {
                return;
            }

            try
            {
                if (_timer == null)
                {
                    return;
                }

                var previous = _last;
                _last = Draw(CaptureWidth, CaptureHeight, _frame++);
                OnImageCaptured?.Invoke(this, new CameraEventArgs(_last));
                previous?.Dispose();
            }
            finally
            {
                Monitor.Exit(_tick);
            }
        }

        private Bitmap Draw(int width, int height, long frame)
        {
            var bitmap = new Bitmap(width, height);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                var shift = (int) (frame * 4 % (2 * width));
                using (var brush = new LinearGradientBrush(new Point(shift - width, 0), new Point(shift, height),
                    Color.DarkBlue, Color.Orange))
                {
                    brush.WrapMode = WrapMode.TileFlipXY;
                    graphics.FillRectangle(brush, 0, 0, width, height);
                }

                using (var font = new Font(FontFamily.GenericSansSerif, Math.Max(6, height / 16f)))
                {
                    graphics.DrawString($"{_name}  #{frame}", font, Brushes.White, 4, 4);
                }
            }

            return bitmap;
        }

        private sealed class Owner : IWin32Window
        {
            public Owner(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; }
        }
    }
}
