using BrisaVo.Core.Formula;
using BrisaVo.Core.Painters;

namespace BrisaVo.Core.SessionPlayers
{
    /// <summary>
    /// Lets a performer be found, enabled and disabled through the player like a painter; it is
    /// assigned the session's formula pack instead of the archive pack.
    /// </summary>
    internal class PerformerPainter : IPainter
    {
        public PerformerPainter(IPlayerPerformer performer)
        {
            Performer = performer;
        }

        public IPlayerPerformer Performer { get; }

        public string Name => Performer.Name;

        public bool IsActive => Performer.IsActive;

        public void Assign(ISessionPlayer player, IFormulaArchivePack formulaArchive)
        {
            Performer.Assign(player, player.GetSession().FormulaPack);
        }

        public void Draw(int frameNo)
        {
            Performer.Draw(frameNo);
        }

        public void Show()
        {
            Performer.Show();
        }

        public void Hide()
        {
            Performer.Hide();
        }

        public void Enable()
        {
            Performer.Enable();
        }

        public void Disable()
        {
            Performer.Disable();
        }

        public void Dispose()
        {
            Performer.Dispose();
        }
    }
}
