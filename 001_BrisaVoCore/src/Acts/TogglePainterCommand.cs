namespace BrisaVo.Core.Acts
{
    /// <summary>
    /// Asks the player to switch the named painter on or off.
    /// </summary>
    public class TogglePainterCommand : Command
    {
        public TogglePainterCommand(string painterName)
            : base(TOGGLE_PAINTER)
        {
            PainterName = painterName;
        }

        public string PainterName { get; }
    }
}
