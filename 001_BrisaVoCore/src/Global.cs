using System.Windows.Forms;

namespace BrisaVo.Core
{
    /// <summary>
    /// Names of the running program.
    /// </summary>
    internal static class Global
    {
        /// <summary>
        /// Title of the program's message boxes: the product name of the running application.
        /// </summary>
        public static string ProgramName => Application.ProductName;
    }
}
