using System;
using BrisaVo.Core.Sessions;
using BrisaVo.SDK.Devices;

namespace BrisaVo.Core.SessionPlayers
{
    /// <summary>
    /// Reads frames from a device into a session.
    /// </summary>
    public interface ISessionRecorder
    {
        /// <summary>
        /// Connects the device and hands its frames to the session until isStopped gives true;
        /// after each batch onFrames gets the number of the session's last frame. The device is
        /// disconnected on return, also when an error ends the recording.
        /// </summary>
        void Record(IEldedexDevice device, ISession session, Func<bool> isStopped, Action<int> onFrames);
    }
}
