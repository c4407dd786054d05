using BrisaVo.Core.Forms.SessionPropertyGrid;

namespace BrisaVo.Core.Acts
{
    /// <summary>
    /// Asks the host to open the session property grid on the given settings.
    /// </summary>
    public class ShowSessionPropertyGridCommand : Command
    {
        public ShowSessionPropertyGridCommand(SessionPropertyGridArgs args)
            : base(SHOW_SESSION_PROPERTY_GRID)
        {
            Args = args;
        }

        public SessionPropertyGridArgs Args { get; }
    }
}
