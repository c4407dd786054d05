using BrisaVo.Core.Painters;
using BrisaVo.Core.Sessions;

namespace BrisaVo.Core.SessionPlayers
{
    /// <summary>
    /// What painters see of the player: the current session, the position it shows and the other
    /// painters.
    /// </summary>
    public interface ISessionPlayer
    {
        PlayerStatus State { get; }

        PlayerStatus Status { get; }

        /// <summary>
        /// The session being recorded or replayed; null before the first one.
        /// </summary>
        ISession GetSession();

        /// <summary>
        /// Moves to the frame; painters draw it on the next ReDraw.
        /// </summary>
        void SetCurrentPosition(int position);

        /// <summary>
        /// Draws the current frame to every active painter.
        /// </summary>
        void ReDraw();

        /// <summary>
        /// The painter with the name, or null.
        /// </summary>
        IPainter GetPainter(string name);

        void EnablePainter(IPainter painter);

        void DisablePainter(IPainter painter);
    }
}
