namespace BrisaVo.Core.Acts
{
    /// <summary>
    /// Asks the window named by UiName to hide the named painter.
    /// </summary>
    public class HidePainterCommand : Command
    {
        public HidePainterCommand(string uiName, string painterName)
            : base(HIDE_PAINTER)
        {
            UiName = uiName;
            PainterName = painterName;
        }

        public string UiName { get; }

        public string PainterName { get; }
    }
}
