/*
 * Wraps a webcam reached through native WebCamLibFacade calls. The static methods list cameras and
 * pick the one whose name is stored under CurrentCameraId, or else the first one. Start registers
 * a callback that native code calls with each raw frame. raiseCapture builds a bitmap from that
 * buffer under _lockObject, scales it to CaptureSize, and passes it to the capture action,
 * dropping any frames beyond Fps in each second. Stop ends capture; Dispose also stops capture and
 * then releases the COM device moniker.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BrisaVo.Core.Configs;
using BrisaVo.SDK.Tools.Logs;
using System.Drawing.Imaging;

namespace BrisaVo.Core.Video
{
    public class Camera : ICamera, IDisposable
    {
        private readonly object _lockObject = new object();
        private readonly string _name;
        private object _deviceMoniker;
        private int _bitmapWidth;
        private int _bitmapHeight;
        private Action<Bitmap> _captureAction;
        /// <summary>
        /// Kept in a field so the garbage collector does not reclaim the delegate while native code
        /// still holds a pointer to it.
        /// </summary>
        private WebCamLibFacade.CaptureCallbackProc _captureCallbackDelegate;
        private double _frameMills;
        private bool _isActive;
        private DateTime _lastCaptureTime = DateTime.MinValue;
        private long _lastSecond;
        private long _secondFramesCount;
        /// <summary>
        /// The per-second frame limit that raiseCapture applies; it stays 100 unless set.
        /// </summary>
        private int _fps = 100;
        private Size _captureSize = new Size(320, 240);

        private Camera(object deviceMoniker, string name)
        {
            _deviceMoniker = deviceMoniker;
            _name = name;
        }

        public static IList<ICamera> GetCameraList()
        {
            var cameraCount = 0;
            var camerasList = new List<ICamera>();
            // A return value of 0 means success here and in the other facade calls. On failure the
            // list is empty.
            if (WebCamLibFacade.WebCamRefreshCameraList(ref cameraCount) == 0)
            {
                object deviceMoniker;
                IntPtr namePtr;
                for (var i = 0; i < cameraCount; i++)
                {
                    if (WebCamLibFacade.WebCamGetCameraDetails(i, out deviceMoniker,
                                                               out namePtr) == 0)
                    {
                        if (deviceMoniker != null)
                        {
                            var name = Marshal.PtrToStringBSTR(namePtr);
                            var camera = new Camera(deviceMoniker, name);
                            camerasList.Add(camera);
                        }
                    }

                    // The name string is freed for every index, including those where no camera
                    // was added.
                    Marshal.FreeBSTR(namePtr);
                }

            }

            return camerasList;
        }

        public static ICamera GetCurrentCamera()
        {
            var cameraList = GetCameraList();
            // Returns null only when the list is empty.
            var camera = cameraList.FirstOrDefault(c => c.Name == CurrentCameraName) ?? cameraList.FirstOrDefault();
            return camera;
        }

        public static string CurrentCameraName
        {
            get { return Di.Get<IKeyValueStorage>().Get("CurrentCameraId"); }
            set { Di.Get<IKeyValueStorage>().Set("CurrentCameraId", value); }
        }

        public int Fps
        {
            get { return _fps; }
            set
            {
                _fps = value;
                _frameMills = getFrameMills(value);
            }
        }

        public Size CaptureSize
        {
            get { return _captureSize; }
            set { _captureSize = value; }
        }

        public string Name
        {
            get { return _name; }
        }

        public bool IsActive
        {
            get { return _isActive; }
        }

        private void raiseIsActive(bool value)
        {
            _isActive = value;
        }

        public void ShowPropertiesDialog(Control parentForm)
        {
            var res = WebCamLibFacade.WebCamDisplayCameraPropertiesDialog(_deviceMoniker, parentForm.Handle);
            if (res != 0)
            {
                Di.Get<ILogger>().Error($"Paramaters window display error #{res}");
            }
        }

        /// <summary>
        /// Stops any running capture first, so one Camera never starts twice. The native call fills
        /// _bitmapWidth and _bitmapHeight, which raiseCapture uses to read each buffer. A non-zero
        /// result throws and leaves IsActive false.
        /// </summary>
        public void Start(Action<Bitmap> captureAction)
        {
            Stop();
            _captureAction = captureAction;
            _captureCallbackDelegate = raiseCapture;

            var res = WebCamLibFacade.WebCamStartCamera(_deviceMoniker, _captureCallbackDelegate,
                                                        ref _bitmapWidth, ref _bitmapHeight);

            if (res != 0)
            {
                throw new ApplicationException($"Failed to start camera #{res}");
            }

            raiseIsActive(true);
        }

        public void Stop()
        {
            // The check without the lock is a fast path. It is repeated under the lock so two
            // concurrent calls stop the camera only once, and so no frame is being built while it
            // stops.
            if (!_isActive)
                return;

            lock (_lockObject)
            {
                if (!_isActive)
                    return;

                raiseIsActive(false);
                WebCamLibFacade.WebCamStopCamera();
            }
        }

        private void raiseCapture(int size, byte[] bits)
        {
            // Called from native capture. The flag is checked again under the lock so no frame is
            // built after Stop has run.
            if (!_isActive)
                return;

            Bitmap bitmap;
            lock (_lockObject)
            {
                if (!_isActive)
                    return;

                // The buffer holds 24-bit rows bottom-up, so the pointer moves to the last row and
                // a negative stride makes Bitmap read the rows top-down. At 320x240, a row is 960
                // bytes and the offset is 239 * 960 = 229440.
                var scanLine = _bitmapWidth * 3;
                var gch = GCHandle.Alloc(bits, GCHandleType.Pinned);
                var ip = gch.AddrOfPinnedObject();
                ip += (_bitmapHeight - 1) * scanLine;

                // creating image from mem
                var bitmap1 = new Bitmap(_bitmapWidth, _bitmapHeight, -scanLine,
                                        PixelFormat.Format24bppRgb, ip);
                // The thumbnail copies and scales the pixels to CaptureSize, so the pinned buffer
                // can be freed right after.
                bitmap = (Bitmap)bitmap1.GetThumbnailImage(CaptureSize.Width, CaptureSize.Height, null, new IntPtr());
                bitmap1.Dispose();
                gch.Free();
            }

            raiseCapture(bitmap);
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Counts frames per whole clock second (Ticks / 10,000,000). Once Fps frames have been
        /// passed on in that second, the remaining frames are disposed. A bitmap that is passed on
        /// is not disposed here.
        /// </summary>
        private void raiseCapture(Bitmap bitmap)
        {
            var timeSecond = DateTime.Now.Ticks/10000000;
            if (_lastSecond != timeSecond)
            {
                _lastSecond = timeSecond;
                _secondFramesCount = 0;
            }

            if (_secondFramesCount >= Fps)
            {
                bitmap.Dispose();
                return;
            }

            _secondFramesCount++;
            _captureAction(bitmap);
        }

        private double getFrameMills(int fps)
        {
            return 1000.0/fps;
        }

        /// <summary>
        /// Stops capture and releases the COM moniker; because the field is cleared, later calls
        /// skip the release.
        /// </summary>
        public void Dispose()
        {
            Stop();
            if (_deviceMoniker != null)
            {
                Marshal.ReleaseComObject(_deviceMoniker);
                _deviceMoniker = null;
            }
        }
    }
}
