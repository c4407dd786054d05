/*
 * Builds a slider docked between a disabled frame-number box on the left and a "..." button on the
 * right, which is hidden unless canHide. The slider starts disabled with a range of 0 to 0, so the
 * owner must set Maximum and enable it before use.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BrisaVo.Core.Painters.TrackBars
{
  /// <summary>
  /// Frame slider with a box showing the current frame number and an optional button on the
  /// right. OnChangePosition is raised when the user moves the slider, not when Value is set in
  /// code.
  /// </summary>
  internal class PainterTrackBarControl : UserControl
  {
    private IContainer components = null;
    public TrackBar trackBar;
    public TextBox tbCurrentPosition;
    public Button bHide;

    public PainterTrackBarControl(bool canHide)
    {
      InitializeComponent();
      bHide.Visible = canHide;
      trackBar.Scroll += (sender, e) => OnChangePosition?.Invoke(trackBar.Value);
    }

    public event Action<int> OnChangePosition;

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      components = new Container();
      trackBar = new TrackBar();
      tbCurrentPosition = new TextBox();
      bHide = new Button();
      ((ISupportInitialize)trackBar).BeginInit();
      SuspendLayout();

      tbCurrentPosition.Dock = DockStyle.Left;
      tbCurrentPosition.Name = "tbCurrentPosition";
      tbCurrentPosition.Size = new Size(60, 20);
      tbCurrentPosition.TabIndex = 0;
      tbCurrentPosition.Enabled = false;

      trackBar.Dock = DockStyle.Fill;
      trackBar.Name = "trackBar";
      trackBar.Minimum = 0;
      trackBar.Maximum = 0;
      trackBar.TickStyle = TickStyle.None;
      trackBar.TabIndex = 1;
      trackBar.Enabled = false;

      bHide.Dock = DockStyle.Right;
      bHide.Name = "bHide";
      bHide.Size = new Size(24, 24);
      bHide.TabIndex = 2;
      bHide.Text = "...";
      bHide.UseVisualStyleBackColor = true;

      Controls.Add(trackBar);
      Controls.Add(bHide);
      Controls.Add(tbCurrentPosition);
      Name = "PainterTrackBarControl";
      Size = new Size(600, 30);
      ((ISupportInitialize)trackBar).EndInit();
      ResumeLayout(false);
      PerformLayout();
    }
  }
}
