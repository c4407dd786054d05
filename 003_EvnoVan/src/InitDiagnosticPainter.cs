/*
 * Ends a diagnostic session after a set number of frames. Draw receives the frame count and throws
 * StopSessionException once the count reaches the limit given at construction. All other painter
 * members are empty.
 */
using BrisaVo.Core.Formula;
using BrisaVo.Core.Painters;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.SDK.Exceptions;

namespace EvnoVan
{
    class InitDiagnosticPainter : IPainter
    {
        private readonly int _diagnosticsSessionMaxFrames;
        public string Name => "Diagnostic";

        public InitDiagnosticPainter(int frames)
        {
            _diagnosticsSessionMaxFrames = frames;
        }

        public void Assign(ISessionPlayer session, IFormulaArchivePack formulaPack)
        {
        }

        public void Draw(int frames)
        {
            // The check uses >=, so with a limit of 500 the call with 500 throws, and so does any
            // later call with a higher count.
            if (frames >= _diagnosticsSessionMaxFrames)
                throw new StopSessionException();
        }

        public void Show() { }
        public void Hide() { }
        public void Enable() { }
        public void Disable() { }
        public bool IsActive => true;

        public void Dispose()
        {
        }
    }
}
