// Stand-in for the native webcam library that Video/Camera.cs calls through WebCamLibFacade (a
// device, not rebuilt): one stand-in camera that delivers generated 24-bit, bottom-up frames (a
// moving gradient) to the capture callback at about 25 frames a second.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace BrisaVo.Core.Video
{
    public static class WebCamLibFacade
    {
        public delegate void CaptureCallbackProc(int size, byte[] bits);

        private const int DefaultWidth = 320;
        private const int DefaultHeight = 240;
        private static Timer _timer;
        private static int _frameNo;

        public static int WebCamRefreshCameraList(ref int count)
        {
            count = 1;
            return 0;
        }

        public static int WebCamGetCameraDetails(int index, out object moniker, out IntPtr nameBstr)
        {
            moniker = index == 0 ? new object() : null;
            nameBstr = Marshal.StringToBSTR("Stand-in camera " + (index + 1));
            return moniker == null ? 1 : 0;
        }

        public static int WebCamStartCamera(object moniker, CaptureCallbackProc callback, ref int width, ref int height)
        {
            if (moniker == null || callback == null)
                return 1;
            if (width <= 0) width = DefaultWidth;
            if (height <= 0) height = DefaultHeight;
            int w = width, h = height;
            WebCamStopCamera();
            _timer = new Timer(_ => callback(w * h * 3, Frame(w, h, Interlocked.Increment(ref _frameNo))), null, 0, 40);
            return 0;
        }

        public static int WebCamStopCamera()
        {
            _timer?.Dispose();
            _timer = null;
            return 0;
        }

        public static int WebCamDisplayCameraPropertiesDialog(object moniker, IntPtr hwnd)
        {
            return moniker == null ? 1 : 0;
        }

        private static byte[] Frame(int width, int height, int frameNo)
        {
            var bits = new byte[width * height * 3];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = (y * width + x) * 3;
                    bits[i] = (byte)(x + frameNo * 4);
                    bits[i + 1] = (byte)(y + frameNo * 2);
                    bits[i + 2] = (byte)frameNo;
                }
            return bits;
        }
    }
}
