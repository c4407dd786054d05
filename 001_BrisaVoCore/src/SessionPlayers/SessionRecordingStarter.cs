/*
 * Binds a player, one device and one session so that recording can be started later:
 * StartRecording passes the stored device and session to the player's Record and returns that task
 * without awaiting it.
 */
using System.Threading.Tasks;
using BrisaVo.Core.Sessions;
using BrisaVo.SDK.Devices;

namespace BrisaVo.Core.SessionPlayers
{
    /// <summary>
    /// A recording the player has prepared for one device.
    /// </summary>
    internal class SessionRecordingStarter : ISessionRecordingStarter
    {
        private readonly SessionPlayer _player;
        private readonly IEldedexDevice _device;

        public SessionRecordingStarter(SessionPlayer player, IEldedexDevice device, ISession session)
        {
            _player = player;
            _device = device;
            Session = session;
        }

        public ISession Session { get; }

        public Task StartRecording()
        {
            return _player.Record(_device, Session);
        }
    }
}
