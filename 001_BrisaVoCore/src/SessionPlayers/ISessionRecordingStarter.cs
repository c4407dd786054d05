using System.Threading.Tasks;
using BrisaVo.Core.Sessions;

namespace BrisaVo.Core.SessionPlayers
{
    /// <summary>
    /// A recording prepared by the player: the session exists before recording starts and fills
    /// while it runs.
    /// </summary>
    public interface ISessionRecordingStarter
    {
        ISession Session { get; }

        /// <summary>
        /// Connects the device and records until the player is stopped or a painter throws
        /// StopSessionException; the task ends when the device is disconnected.
        /// </summary>
        Task StartRecording();
    }
}
