/*
 * Shows a frame slider with a position text box and moves the session player to the frame the user
 * picks. Dragging the slider, or typing a number that ValidateCurrentPosition clamps to the
 * session's frame range, ends in OnChangePosition, which sets the player's position and asks it to
 * redraw. Draw goes the other way, writing the current frame back into the slider and text box.
 * Assign supplies the player, so it must run before any position change.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using BrisaVo.Core.Formula;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.Core.State;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.Core.Painters.TrackBars
{
  /// <summary>
  /// Слайдер для выбора текущего кадра.
  /// </summary>
  [SerializationGuid("1B9411B3-4866-499a-A3FD-757BCE41E175")]
  [SerializationVersion(1)]
  internal class TrackBarPainter : BasePainter, IPainter, IWindowdPainter
  {
    private readonly PainterTrackBarControl control;
    private ISessionPlayer sessionPlayer;
    private readonly TrackBar track;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool alwaysAtEnd;

    public TrackBarPainter(Control window, bool canHide, IDispatcher logger, string entityType)
      : base(window)
    {
      this.control = new PainterTrackBarControl(canHide) { Dock = DockStyle.Fill };
      // The bHide button, visible only when canHide is set, opens a frame selection property
      // dialog for the given entity type.
      control.bHide.Click += 
        (sender, e) =>
          {
            new PainterSelectFramesPropertyDialog(logger, entityType).Show();
          };
      control.OnChangePosition += OnChangePosition;
      control.tbCurrentPosition.KeyDown += tbCurrentPosition_KeyDown;
      control.tbCurrentPosition.Validating += tbCurrentPosition_Validating;
      control.bHide.Visible = canHide;

      ContentPanel.Controls.Add(control);

      track = control.trackBar;
    }

    /// <summary>
    /// Setting enables or disables the text box and the slider together, while the getter reads
    /// only the text box.
    /// </summary>
    public bool Enabled
    {
      get
      {
        return control.tbCurrentPosition.Enabled;
      }
      set
      {
        control.tbCurrentPosition.Enabled = control.trackBar.Enabled = value;
      }
    }

    public bool AlwaysAtEnd
    {
      get
      {
        return alwaysAtEnd;
      }
      set 
      { 
        alwaysAtEnd = value; 
      }
    }

    public Control Window
    {
      get { return ParentControl; }
    }

    public string Name
    {
      get { return Painter.TRACK_BAR; }
    }
 
    public void Assign(ISessionPlayer sessionPlayer, IFormulaArchivePack formulaArchive)
    {
      Assign(sessionPlayer);
      this.sessionPlayer = sessionPlayer;
      Enabled = true;
    }

    public void Draw(int currentFrame)
    {
      // Maximum is raised to currentFrame whenever that frame is past the last frame index, so the
      // Value assigned next always stays inside the slider's range. For example, with 10 frames
      // and frame 12, Maximum becomes 12.
      track.Maximum = Math.Max(Session.FramesCount - 1, currentFrame);
      track.Value = currentFrame;
      control.tbCurrentPosition.Text = currentFrame.ToString();
    }
 
    public void Disable()
    {      
    }

    public void Enable()
    {
    }

    private void tbCurrentPosition_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Return)
      {
        ValidateCurrentPosition();
      }
    }

    private void tbCurrentPosition_Validating(object sender, System.ComponentModel.CancelEventArgs e)
    {
      ValidateCurrentPosition();
    }

    private void ValidateCurrentPosition()
    {
      // Without a session, or with zero frames, there is no valid range, so the typed text is left
      // as it is.
      if (Session == null)
      {
        return;
      }

      int maxPosition = Session.FramesCount - 1;
      if (maxPosition < 0)
      {
        return;
      }

      int position;
      // Text that does not parse shows a balloon tip for two seconds and selects the whole text so
      // it can be retyped; the position is not changed.
      if (!int.TryParse(control.tbCurrentPosition.Text, out position))
      {
        var tooltip = new ToolTip { IsBalloon = true };
        tooltip.Show(
          string.Format(
            "Для выбора кадра возможно ввести только целое число, значение должно быть в диапазоне от 0 до {0}",
            maxPosition), control.tbCurrentPosition, new Point(-150, -40), 2000);

        control.tbCurrentPosition.Select(0, control.tbCurrentPosition.Text.Length);
        return;
      }

      // Numbers out of range are clamped rather than rejected: with 50 frames, -3 becomes 0 and 80
      // becomes 49.
      if (position < 0)
      {
        position = 0;
      }

      if (position > maxPosition)
      {
        position = maxPosition;
      }

      OnChangePosition(position);
    }

    private void OnChangePosition(int position)
    {
      // sessionPlayer is set only in Assign, so this call depends on Assign having run.
      sessionPlayer.SetCurrentPosition(position);
      sessionPlayer.ReDraw();
    }

    public void Dispose()
    {
      if (control != null)
      {
        control.Dispose();
      }
      if (track != null)
      {
        track.Dispose();
      }
    }    
  }
}
