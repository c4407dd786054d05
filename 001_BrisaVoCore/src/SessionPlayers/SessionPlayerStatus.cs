namespace BrisaVo.Core.SessionPlayers
{
    /// <summary>
    /// Player states under the names the chart position calculator and the programs compare the
    /// player's State with.
    /// </summary>
    public static class SessionPlayerStatus
    {
        public const PlayerStatus Play = PlayerStatus.Replay;

        public const PlayerStatus Stopped = PlayerStatus.Idle;
    }
}
