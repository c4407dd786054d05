using System.Windows.Forms;

namespace BrisaVo.Core.Painters
{
    /// <summary>
    /// Windowed protocol
    /// </summary>
    public interface IWindowdPainter
    {
        /// <summary>
        /// The control the painter draws on.
        /// </summary>
        Control Window { get; }
    }
}
