namespace BrisaVo.Core.Localization
{
    /// <summary>
    /// Texts of file dialogs (Lang.Dialog). The extensions are file dialog filters.
    /// </summary>
    public class LangDialog
    {
        public string SaveSession => "Save session";

        public string CalibrationExtension => "Sensor calibration (*.mxc)|*.mxc|Sensor calibration as text (*.csv)|*.csv";

        /// <summary>
        /// The third and fourth entries save only the selection.
        /// </summary>
        public string MxmExtension => "Session (*.mxs)|*.mxs|Session as text (*.csv)|*.csv|Selection (*.mxs)|*.mxs|Selection as text (*.csv)|*.csv";
    }
}
