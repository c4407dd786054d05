using System;
using BrisaVo.Core.Formula;
using BrisaVo.Core.SessionPlayers;

namespace BrisaVo.Core.Painters
{
    /// <summary>
    /// Player element that draws each frame the player shows; formula values come from the
    /// archive pack.
    /// </summary>
    public interface IPainter : IDisposable
    {
        string Name { get; }

        /// <summary>
        /// Assign sets the data before drawing; it runs again for every new session.
        /// </summary>
        void Assign(ISessionPlayer player, IFormulaArchivePack formulaArchive);

        void Draw(int frameNo);

        void Show();
        void Hide();
        bool IsActive { get; }

        void Disable();
        void Enable();
    }
}
