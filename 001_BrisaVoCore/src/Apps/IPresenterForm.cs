#pragma warning disable 1591

using System.Windows.Forms;

namespace BrisaVo.Core.Apps
{
    /// <summary>
    /// A presenter of a WinForms window; the window is set on Form before Start is called.
    /// </summary>
    public interface IPresenterForm<TForm> : IPresenter where TForm : Form
    {
        TForm Form { get; set; }
    }
}
