using System;

namespace BrisaVo.Core.SessionPlayers
{
    /// <summary>
    /// Thrown by a painter while drawing to end the recording or replay that feeds it.
    /// </summary>
    public class StopSessionException : Exception
    {
        public StopSessionException()
        {
        }
    }
}
