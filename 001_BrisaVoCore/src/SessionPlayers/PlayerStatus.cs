namespace BrisaVo.Core.SessionPlayers
{
    /// <summary>
    /// Playback state of a session player; zero is the default idle state.
    /// </summary>
    public enum PlayerStatus
    {
        Idle = 0,

        Record = 1,

        Replay = 2,

        /// <summary>
        /// Idle under the names the painters read it by.
        /// </summary>
        None = Idle,

        Stop = Idle
    }
}
