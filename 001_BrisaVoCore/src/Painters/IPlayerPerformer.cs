using BrisaVo.Core.Formula;
using BrisaVo.Core.SessionPlayers;
using System;

namespace BrisaVo.Core.Painters
{
    /// <summary>
    /// Player element to draw only if it's visible (checked)
    /// </summary>
    public interface IPlayerPerformer : IDisposable
    {
        string Name { get; }
        /// <summary>
        /// Assign sets the data before drawing. Draw only has an effect while the performer is
        /// visible.
        /// </summary>
        void Assign(ISessionPlayer player, IFormulaPack formulaPack);
        void Draw(int frameNo);
        
        void Show(); 
        void Hide();
        bool IsActive { get; }

        void Disable();
        void Enable();

        void ChangeStatus(PlayerStatus status);
    }
}
