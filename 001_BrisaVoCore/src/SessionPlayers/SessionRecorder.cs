using System;
using System.Threading;
using BrisaVo.Core.Sessions;
using BrisaVo.SDK.Devices;

namespace BrisaVo.Core.SessionPlayers
{
    /// <summary>
    /// Records in batch mode: the device collects frames at its batch rate and the recorder takes
    /// all collected frames at once.
    /// </summary>
    internal class SessionRecorder : ISessionRecorder
    {
        /// <summary>
        /// Pause when the device has collected nothing since the last call.
        /// </summary>
        private const int IdleWaitMs = 10;

        public void Record(IEldedexDevice device, ISession session, Func<bool> isStopped, Action<int> onFrames)
        {
            device.Connect();
            try
            {
                if (device.start() != 0)
                {
                    throw device.LastError;
                }
                try
                {
                    while (!isStopped())
                    {
                        var frames = device.getAll();
                        if (frames.Length == 0)
                        {
                            Thread.Sleep(IdleWaitMs);
                            continue;
                        }
                        // The session's store processes the frames and adds them to its data.
                        session.AcceptFrames(frames);
                        onFrames(session.FramesCount - 1);
                    }
                }
                finally
                {
                    device.Stop();
                }
            }
            finally
            {
                device.Disconnect();
            }
        }
    }
}
