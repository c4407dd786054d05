/*
 * Builds a small tool window with a checked list of painter names. Each check change in the list
 * dispatches a TogglePainterCommand through the dispatcher given to the constructor, naming that
 * item. The window's caption is the entityType text.
 */
using System.Drawing;
using System.Windows.Forms;
using BrisaVo.Core.Acts;
using BrisaVo.Core.State;

namespace BrisaVo.Core.Painters.TrackBars
{
  /// <summary>
  /// Lists the painters of a window; checking or unchecking one dispatches a command that switches
  /// that painter on or off.
  /// </summary>
  internal class PainterSelectFramesPropertyDialog : Form
  {
    private readonly IDispatcher dispatcher;
    private readonly CheckedListBox painters;

    public PainterSelectFramesPropertyDialog(IDispatcher dispatcher, string entityType)
    {
      this.dispatcher = dispatcher;
      painters = new CheckedListBox
                   {
                     Dock = DockStyle.Fill,
                     CheckOnClick = true
                   };
      painters.Items.AddRange(new object[]
                                {
                                  Painter.P2_D, Painter.P3_D, Painter.CHARTS, Painter.HISTOGRAM, Painter.STATISTICS,
                                  Painter.STATUS_BAR, Painter.COMMENTS, Painter.VIDEO
                                });
      // The command carries only the item's name, found by e.Index, and not e.NewValue. ItemCheck
      // is also raised when code changes a check, so that would dispatch too.
      painters.ItemCheck += (sender, e) => this.dispatcher.Dispatch(new TogglePainterCommand((string)painters.Items[e.Index]));

      Text = entityType;
      ClientSize = new Size(220, 160);
      FormBorderStyle = FormBorderStyle.FixedToolWindow;
      StartPosition = FormStartPosition.CenterParent;
      ShowInTaskbar = false;
      Controls.Add(painters);
    }
  }
}
