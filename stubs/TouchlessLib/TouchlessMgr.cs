// Stand-in for the Touchless SDK's TouchlessMgr (a webcam manager; not the real library). It lists
// one stand-in camera; setting CurrentCamera starts that camera's generated frames and stops the
// previous one; Dispose stops capture.
using System;
using System.Collections.Generic;

namespace TouchlessLib
{
    public class TouchlessMgr : IDisposable
    {
        private Camera _current;

        public TouchlessMgr()
        {
            Cameras = new List<Camera> { new Camera("Stand-in camera 1") };
        }

        public IList<Camera> Cameras { get; }

        /// <summary>Setting a camera starts it (throws "Unable to start camera. ..." if it cannot); null only stops the current one.</summary>
        public Camera CurrentCamera
        {
            get => _current;
            set
            {
                if (value == _current)
                {
                    return;
                }

                _current?.Stop();
                _current = null;
                value?.Start();
                _current = value;
            }
        }

        public void Dispose() => CurrentCamera = null;
    }
}
