/*
 * Adapts a painter interface to a plain callback: each Draw call hands its position to the
 * delegate given at construction, and every other member does nothing.
 */
using BrisaVo.Core.Formula;
using BrisaVo.Core.Painters;
using BrisaVo.Core.SessionPlayers;
using System;

namespace EvnoVan
{
    class ChangePositionPainter : IPainter
    {
        private readonly Action<int> _action;
        public string Name => "RecordingSession";

        public ChangePositionPainter(Action<int> action)
        {
            _action = action;
        }

        public void Assign(ISessionPlayer session, IFormulaArchivePack formulaPack)
        {
        }

        public void Draw(int position)
        {
            // The delegate is called on each Draw with no null check, so the constructor needs a
            // non-null action.
            _action(position);
        }

        public void Show() { }
        public void Hide() { }
        public void Clear() { }
        public void Enable() { }
        public void Disable() { }

        public bool IsActive => true;

        public void Dispose()
        {
        }
    }
}
