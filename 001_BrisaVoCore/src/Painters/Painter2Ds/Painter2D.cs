/*
 * Renders frames of a recorded session as a zoomable, rotatable 2D bitmap inside a WinForms panel,
 * and lets the user edit selection masks with the mouse. Assign must run before any drawing: it
 * reads the device, draw preferences, palette and calibration mask, and builds the Image2D
 * renderer. Draw paints a requested frame at once, while RedrawFrame groups repaint requests
 * behind a one-shot threading timer that ends in PaintImageFrame. Zoom changes flow from
 * ApplyZoom, FitToScreen or SetBestZoom into UpdateCanvasSize, which clamps the canvas size and
 * has Relocate resize and center the canvas on the UI thread. Mouse handlers turn the cursor
 * position into a sensel coordinate with GetPoint, using the sensel pixel size saved by the last
 * paint. Toggle and palette commands arrive through the command subscriber and are marshalled to
 * the UI thread before they touch controls.
 */
using BrisaVo.Core.Acts;
using BrisaVo.Core.Extensions;
using BrisaVo.Core.Files;
using BrisaVo.Core.Forms;
using BrisaVo.Core.Formula;
using BrisaVo.Core.Sessions;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.Core.Tools;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Tools;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using BrisaVo.Core.Masks;
using BrisaVo.Core.State;
using BrisaVo.Core.Visualization;

namespace BrisaVo.Core.Painters.Painter2Ds
{
    [SerializationGuid("BDE5EA9E-F0A1-4038-AA3F-BCA292A7B45F")]
    [SerializationVersion(1)]
    public class Painter2D :
        BasePainter,
        IPlayerPerformer,
        IDisposable,
        IWindowdPainter
    {
        /// <summary>
        /// Held only while UpdateCanvasSize queues the canvas relocation on the UI thread.
        /// </summary>
        private readonly object drawLock = new object();
        /// <summary>
        /// Resolved once in the constructor and used to broadcast visibility changes, mask changes,
        /// cursor sensel changes and the property-grid command.
        /// </summary>
        private readonly IDispatcher actDispatcher;

        //
        // Visual Elements
        //
        private readonly Paint2DOutput _contentCanvas;
        private DrawPreferences2D _preferences;
        private ContextMenuStrip _ctxMn;

        /// <summary>
        /// Copy of the current mask taken at mouse down. UpdateMask restores from it before
        /// applying the drag rectangle, so each mouse move replaces the previous rectangle instead
        /// of adding to it. Ctrl+Z copies it back into the mask.
        /// </summary>
        private DrawnMask _rdo = null;
        /// <summary>
        /// Sensel where the current drag started; it is one corner of the selection rectangle.
        /// </summary>
        private Point _p0;
        /// <summary>
        /// Set at mouse down: true when Ctrl is not held, so the drag adds sensels (OR). False
        /// means the drag removes them (AND with the inverted rectangle).
        /// </summary>
        private bool _addMatte;
        private ColorPalette _palette;

        //Playback
        private IDataFrame _currentFrame;
        /// <summary>
        /// Calibration mask read in Assign and passed to every PrepareBitmap call.
        /// </summary>
        private FrameMask _mask;
        private ISessionPlayer _view;
        private MaskManagerControl _maskManager;
        private StatusStrip _statusStrip;
        private ColorKeyControl _colorkey;
        private DrawnMask currentMask;

        // device info
        private IEldedexDevice _device;
        /// <summary>
        /// Null until Assign; PaintImageFrame dereferences it, so painting needs a frame set by
        /// Draw after Assign.
        /// </summary>
        private Image2D _2dImage = null;
        /// <summary>
        /// Pixel size of one sensel on the canvas, saved by each paint. It is empty until the first
        /// paint, so GetPoint's divisions give NaN or infinity, which SafeConvert maps to 0.
        /// </summary>
        private SizeF senselSize = new SizeF();
        /// <summary>
        /// Non-null while a delayed redraw is pending; RedrawFrame uses it to drop further requests
        /// until PaintImageFrame clears it.
        /// </summary>
        private System.Threading.Timer _timer;
        private int _frameNo;
        private bool _stopDrawing;
        private ISession _session;

        /// <summary>
        /// Limits how often EmitCurrentSenselChanged runs while the mouse moves.
        /// </summary>
        private readonly Throttler throttler;
        /// <summary>
        /// Updated on every mouse move, so the throttled emit sends the latest cursor sensel, not
        /// the one from when throttling started.
        /// </summary>
        private Point lastPoint;

        // Painter2D is not a Control, so the static keyboard state is read through Control.
        private static Keys ModifierKeys => Control.ModifierKeys;

        public DrawnMask CurrentMask
        {
            get { return currentMask; }
            set { currentMask = value; }
        }

        public Control Window => ParentControl;

        public string Name => Performer.P2_D;

        /// <summary>
        /// The key handlers are attached to both the parent and the canvas, so shortcuts work
        /// whichever of the two has focus. Resize and wheel handlers are attached only to the
        /// parent.
        /// </summary>
        public Painter2D(Control parentControl) : base(parentControl)
        {
            actDispatcher = Di.Get<IDispatcher>();

            // Sized to the panel for now; Relocate gives it the zoomed frame size later.
            _contentCanvas = new Paint2DOutput
            {
                Location = new Point(0, 0),
                Size =
                new Size(ContentPanel.Width, ContentPanel.Height)
            };

            throttler = Throttler.Create(EmitCurrentSenselChanged, 500);

            ContentPanel.Controls.Add(_contentCanvas);
            parentControl.KeyDown += FrameControl_KeyDown;
            parentControl.Resize += FrameContainer_Resize;
            parentControl.MouseWheel += Control_MouseWheel;
            parentControl.KeyDown += Control_KeyDown;
            AttachCanvasHandlers(_contentCanvas);
            _contentCanvas_SetContextMenus();
            // The panel stays hidden until Assign shows it for a player.
            ContentPanel.Hide();

            // Each command handler forwards to a parameterless overload through
            // Window.ExecuteInUi, so controls are only touched on the UI thread.
            var s = Di.Get<ICommandSubscriber>();
            s.SubscribeCommand(Command.TOGGLE_MASK_MANAGER, OnToggleMaskManager);
            s.SubscribeCommand(Command.TOGGLE_COLOR_KEY, OnToggleColorKey);
            s.SubscribeCommand(Act.PALETTE_CHANGED, PaletteChanged);
        }

        private void PaletteChanged(IAct obj)
        {
            Window.ExecuteInUi(OnPaletteChanged);
        }

        /// <summary>
        /// Binds the painter to a player and refreshes all per-session state: session, device,
        /// preferences, palette, calibration mask and renderer.
        /// </summary>
        public void Assign(ISessionPlayer player, IFormulaPack formulaPack)
        {
            Assign(player);

            ContentPanel.Show();

            _view = player;
            _session = player.GetSession();
            _device = Session.Device;
            SettingsPack settingsPack = _device.SettingsPack;
            _preferences = settingsPack.DrawPrefs2D;
            _palette = _device.GetActivePalette();
            _mask = ((IDevice)(Session.Device)).Settings.Cal?.ActiveMask;

            _maskManager?.Update(player.GetSession());

            // Clearing the frame makes RedrawFrame return early until Draw supplies a frame of the
            // new session.
            _currentFrame = null;
            _contentCanvas.Show();

            // FitToScreen runs before _2dImage is created. Any redraw it triggers returns early
            // because _currentFrame is null at this point.
            FitToScreen();
            UpdateColorKeyModel();

            _2dImage = new Image2D(
                _preferences,
                _session.DataUnits,
                settingsPack.PlayerSettings.PressureUnits,
                formulaPack);
        }

        private void AttachCanvasHandlers(Control c)
        {
            c.KeyDown += FrameControl_KeyDown;
            c.KeyDown += Control_KeyDown;
            c.MouseMove += Painter2D_MouseMove;
            c.MouseDown += Painter2D_MouseDown;
            c.MouseUp += Painter2D_MouseUp;
            c.MouseClick += Painter2D_MouseClick;
        }

        /// <summary>
        /// Only redraws the color key when it exists and is visible. It scales the key to the panel
        /// height, then asks the player to redraw.
        /// </summary>
        private void UpdateColorKeyModel()
        {
            if (_colorkey != null && _colorkey.Visible)
            {
                _colorkey.DrawControl(
                    GetPaletteColors(),
                    (float)_palette.MinValue,
                    (float)_palette.MaxValue,
                    ContentPanel.Height,
                    _view.GetSession()?.Device.GetPlayerSettings().PressureUnits.ToString());
                _view.ReDraw();
            }
        }

        /// <summary>
        /// Converts each integer palette entry to a Color through Color.FromArgb(int), keeping the
        /// palette order.
        /// </summary>
        private Color[] GetPaletteColors()
        {
            var paletteArr = new Color[_palette.colors.Length];
            int k = 0;
            foreach (var color in _palette.colors)
            {
                paletteArr[k] = Color.FromArgb(color);
                k++;
            }
            return paletteArr;
        }

        private void OnToggleColorKey(IAct obj)
        {
            Window.ExecuteInUi(OnToggleColorKey);
        }

        /// <summary>
        /// Creates the color key on first use, docked right in the panel's parent and hidden, then
        /// flips its visibility. The new state is broadcast through a visibility act.
        /// </summary>
        private void OnToggleColorKey()
        {
            var container = ContentPanel.Parent;
            // Ignored when this painter is inactive or no player has been assigned yet.
            if (!IsActive || _view == null)
            {
                return;
            }
            if (_colorkey == null)
            {
                _colorkey = new ColorKeyControl
                {
                    Dock = DockStyle.Right,
                };
                _colorkey.Hide();
                container.Controls.Add(_colorkey);
            }

            if (_colorkey.Visible)
            {
                _colorkey.Hide();
                actDispatcher.Dispatch(new ColorKeyVisibilityAction(false));
            }
            else
            {
                _colorkey.DrawControl(
                    GetPaletteColors(),
                    (float)_palette.MinValue,
                    (float)_palette.MaxValue,
                    ContentPanel.Height,
                    _view.GetSession()?.Device.GetPlayerSettings().PressureUnits.ToString());
                _colorkey.Show();
                container.Focus();
                actDispatcher.Dispatch(new ColorKeyVisibilityAction(true));
            }
            // Recomputes the zoom for the current panel size after the key is shown or hidden.
            FitToScreen();
        }

        private void OnToggleMaskManager(IAct obj)
        {
            Window.ExecuteInUi(OnToggleMaskManager);
        }

        /// <summary>
        /// Creates the mask manager (docked left) and a status strip with a usage hint on first
        /// use, then flips both together. When shown, the manager is first refreshed with the
        /// current session.
        /// </summary>
        private void OnToggleMaskManager()
        {
            var container = ContentPanel.Parent;
            if (!IsActive || _view == null)
            {
                return;
            }
            if (_maskManager == null)
            {
                _maskManager = new MaskManagerControl(this)
                {
                    Dock = DockStyle.Left
                };
                _maskManager.Hide();
                container.Controls.Add(_maskManager);
                _statusStrip = new StatusStrip();
                _statusStrip.Items.Add("Use Ctrl+MouseDown to start drawing a mask");
                _statusStrip.Hide();
                container.Controls.Add(_statusStrip);
                _maskManager.Hide();
            }

            if (_maskManager.Visible)
            {
                _maskManager.Hide();
                _statusStrip.Hide();
                actDispatcher.Dispatch(new MaskManagerVisibilityAction(false));
            }
            else
            {
                _maskManager.Update(_session);
                _maskManager.Show();
                _statusStrip.Show();
                container.Focus();
                actDispatcher.Dispatch(new MaskManagerVisibilityAction(true));
            }

            FitToScreen();
        }

        /// <summary>
        /// Handles Ctrl+Shift+C and Ctrl+Shift+X only. The frame is copied through
        /// ClipboardManager, with true as the second argument for C and false for X.
        /// </summary>
        private void FrameControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (!e.Shift)
            {
                return; //return if we aren't shifting;
            }
            if (!e.Control || (e.KeyCode != Keys.C && e.KeyCode != Keys.X))
            {
                return;
            }
            new ClipboardManager().CopyFrame(
                _view,
                e.KeyCode == Keys.C,
                false);
        }

        private void Painter2D_MouseClick(object sender, MouseEventArgs e)
        {
            TryCreateSenselMask();
        }

        /// <summary>
        /// On an Alt click, replaces the sensel mask in the session's selections. The first mask
        /// labelled SENSEL_MASK is removed, then a new one is added at the clicked sensel.
        /// </summary>
        private void TryCreateSenselMask()
        {
            if ((ModifierKeys & Keys.Alt) != Keys.Alt)
            {
                return;
            }
            var clickedPoint = GetPoint();
            var senselMasks = Session.Selections;
            int index = senselMasks.Masks.FindIndex(m => m.Label == DrawnMask.SENSEL_MASK);
            if (index > -1)
            {
                senselMasks.RemoveAt(index);
            }

            var senselMask = DrawnMask.CreateSenselMask(
                Session.FrameSize,
                clickedPoint);
            senselMasks.Add(senselMask);
        }

        /// <summary>
        /// ShortcutKeyDisplayString only changes the menu text. The real shortcuts are handled in
        /// Control_KeyDown.
        /// </summary>
        private void _contentCanvas_SetContextMenus()
        {
            _ctxMn = new ContextMenuStrip();
            ToolStripMenuItem mI = new ToolStripMenuItem("Zoom In", null)
            {
                ShortcutKeyDisplayString = "Ctrl + Plus"
            };
            mI.Click += ZoomIn_Click;
            _ctxMn.Items.Add(mI);
            mI = new ToolStripMenuItem("Zoom Out", null)
            {
                ShortcutKeyDisplayString = "Ctrl + Minus"
            };
            mI.Click += ZoomOut_Click;
            _ctxMn.Items.Add(mI);
            mI = new ToolStripMenuItem("Fit to Screen", null)
            {
                ShortcutKeyDisplayString = "Ctrl + 0"
            };
            mI.Click += FitToScreen_click;
            _ctxMn.Items.Add(mI);
            _ctxMn.Items.Add(new ToolStripMenuItem("Properties", null, Properties_click));
        }

        /// <summary>
        /// Shows the menu at the cursor on a right-button release with no modifier keys, once a
        /// session exists. Returning true tells MouseUp to stop there.
        /// </summary>
        private bool ShowContextMenu(MouseEventArgs e)
        {
            if (Session != null
                && e.Button == MouseButtons.Right
                && ModifierKeys == Keys.None)
            {
                _ctxMn.Show(_contentCanvas, _contentCanvas.PointToClient(Control.MousePosition));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Ctrl+wheel changes the zoom additively by one ZoomMinUnit per event, while the keyboard
        /// multiplies or divides by it. Example: ZoomCoef 2 and ZoomMinUnit 1.25 give 3.25 for one
        /// wheel-up step, but 2.5 for Ctrl+Plus.
        /// </summary>
        void Control_MouseWheel(object sender, MouseEventArgs e)
        {
            if ((ModifierKeys & Keys.Control) != Keys.Control)
            {
                return;
            }
            ApplyZoom(_preferences.ZoomCoef + _preferences.ZoomMinUnit * Math.Sign(e.Delta));
        }

        /// <summary>
        /// Acts only when Ctrl is the sole modifier. Ctrl+Z restores the snapshot from the last
        /// mouse down, and the other keys map to fit, zoom out and zoom in.
        /// </summary>
        private void Control_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Modifiers == Keys.Control)
            {
                if (e.KeyCode == Keys.Z && _rdo != null)
                {
                    DrawnMask.Copy(_rdo, CurrentMask);
                }
                if (e.KeyCode == Keys.D0)
                {
                    FitToScreen();
                }
                else if (e.KeyCode == Keys.OemMinus)
                {
                    ZoomOut();
                }
                else if (e.KeyCode == Keys.Oemplus)
                {
                    ZoomIn();
                }
            }
        }


        private void Painter2D_MouseDown(object sender, MouseEventArgs e)
        {
            StartNewMask(e);
        }

        /// <summary>
        /// Runs on mouse up and does the same sensel-mask replacement as TryCreateSenselMask. An
        /// Alt click runs both, and each removes the previous sensel mask first, so only one is
        /// left. Returns true so MouseUp skips the mask-changed broadcast.
        /// </summary>
        private bool HideSenselMask()
        {
            if ((ModifierKeys & Keys.Alt) != Keys.Alt)
            {
                return false;
            }
            var clickedPoint = GetPoint();
            var senselMasks = Session.Selections;
            int index = senselMasks.Masks.FindIndex(m => m.Label == DrawnMask.SENSEL_MASK);
            if (index > -1)
            {
                senselMasks.RemoveAt(index);
            }

            var senselMask = DrawnMask.CreateSenselMask(
                Session.FrameSize,
                clickedPoint);
            senselMasks.Add(senselMask);
            return true;
        }

        /// <summary>
        /// Runs when a drag ends: announces MASK_CHANGED only when an active mask is being edited.
        /// </summary>
        private void CreateNewMask()
        {
            if (CurrentMask != null && CurrentMask.Active)
            {
                actDispatcher.Dispatch(Act.MASK_CHANGED);
            }
        }

        /// <summary>
        /// Order matters. The context menu is tried first, then the Alt sensel mask, and only then
        /// is the mask edit committed.
        /// </summary>
        private void Painter2D_MouseUp(object sender, MouseEventArgs e)
        {
            if (ShowContextMenu(e))
                return;

            if (HideSenselMask())
            {
                return;
            }
            CreateNewMask();
        }

        /// <summary>
        /// Starts a drag only on an active mask, with the left button and modifiers other than
        /// exactly Alt. The snapshot is taken before Set changes the mask, so later moves and
        /// Ctrl+Z can return to the state before the drag.
        /// </summary>
        private void StartNewMask(MouseEventArgs e)
        {
            if (CurrentMask == null || !CurrentMask.Active)
            {
                return;
            }

            if ((e.Button & MouseButtons.Left) != 0 && ModifierKeys != Keys.Alt)
            {
                _addMatte = !((ModifierKeys & Keys.Control) == Keys.Control);
                _rdo = new DrawnMask(CurrentMask);
                _p0 = GetPoint();
                CurrentMask.Set(_p0, _addMatte);
                RedrawFrame();
            }
        }

        /// <summary>
        /// Records the sensel under the cursor on every move. It extends the mask only during a
        /// left-button drag on an active mask.
        /// </summary>
        private void Painter2D_MouseMove(object sender, MouseEventArgs e)
        {
            var point = GetPoint();
            lastPoint = point;
            if (e.Button == MouseButtons.Left
                && ModifierKeys != Keys.Alt
                && CurrentMask != null
                && CurrentMask.Active)
            {
                UpdateMask(point);
            }

            throttler.HandleEvent();
        }

        private void EmitCurrentSenselChanged()
        {
            actDispatcher.DispatchAsync(new CurrentSenselChangedAct(lastPoint));
        }

        /// <summary>
        /// Negative coordinates, which GetPoint's rotation formulas give when the cursor is outside
        /// the frame, are clamped to 0. The snapshot is restored, a rectangle mask from the anchor
        /// to p2 is built and limited to the calibration mask, then combined. Add mode gives
        /// snapshot ∪ (rect ∩ cal); remove mode gives snapshot ∩ ¬(rect ∩ cal). Sensels outside the
        /// calibration mask therefore keep their previous state.
        /// </summary>
        private void UpdateMask(Point p2)
        {
            p2.X = p2.X < 0 ? 0 : p2.X;
            p2.Y = p2.Y < 0 ? 0 : p2.Y;
            var selection = _p0.GetRectangle(p2);
            DrawnMask.Copy(_rdo, CurrentMask);
            var currentSelection = new FrameMask(((FrameMask)CurrentMask).Size, selection);
            var calibrationMask = ((IDevice)Session.Device).Settings.Cal?.ActiveMask;
            if (calibrationMask != null)
            {
                currentSelection.And(calibrationMask);
            }

            if (_addMatte)
            {
                CurrentMask.Or(currentSelection);
            }
            else
            {
                currentSelection = currentSelection.Invert();
                ((FrameMask)CurrentMask).And(currentSelection);
            }

            RedrawFrame();
        }

        /// <summary>
        /// Runs on every resize and picks the largest zoom that fits the whole frame. The frame's
        /// width and height are swapped for 90 or 270 degrees. Example: panel 800x600, frame 40x30,
        /// aspect 1 gives min(20, 20) = 20. Rotated, it gives min(800/30, 600/40) = 15.
        /// </summary>
        private void SetBestZoom()
        {
            if (Session == null)
            {
                return;
            }

            var rs = Session.FrameSize;
            var aspectX = _preferences.AspectX;
            var aspectY = _preferences.AspectY;
            double widthK;
            double heightK;
            if (_preferences.RotateDegree % 180 == 0)
            {
                widthK = ContentPanel.Width / (rs.Width * aspectX);
                heightK = ContentPanel.Height / (rs.Height * aspectY);
            }
            else
            {
                widthK = ContentPanel.Width / (rs.Height * aspectY);
                heightK = ContentPanel.Height / (rs.Width * aspectX);
            }
            _preferences.ZoomCoef = Math.Min(widthK, heightK);
            UpdateCanvasSize();
        }

        /// <summary>
        /// DisplayRectangle X and Y are the negative scroll offsets, so negating them gives the
        /// scrolled-to origin. The size is limited to whichever is smaller, canvas or panel.
        /// PrepareBitmap receives this rectangle.
        /// </summary>
        private Rectangle GetContentVisibleRect()
        {
            var r = new Rectangle(
                   -ContentPanel.DisplayRectangle.X,
                   -ContentPanel.DisplayRectangle.Y,
                   Math.Min(_contentCanvas.ClientRectangle.Width,
                            ContentPanel.ClientRectangle.Width),
                   Math.Min(_contentCanvas.ClientRectangle.Height,
                            ContentPanel.ClientRectangle.Height)
                   );
            return r;
        }

        /// <summary>
        /// Paints right away on the calling thread, bypassing the redraw timer; the frame number is
        /// kept for later delayed redraws.
        /// </summary>
        public void Draw(int frameNo)
        {
            _currentFrame = Session.GetFrame(frameNo);
            _frameNo = frameNo;
            PaintImageFrame();
        }

        //
        //Use Disable/Enable to stop redrawing image when dragging slider's knob.
        //
        public void Disable()
        {
            _stopDrawing = true;
        }

        public void Enable()
        {
            _stopDrawing = false;
        }

        public void ChangeStatus(PlayerStatus status)
        {
        }
        //
        // Starts timer if the previous redraw has been processed
        //
        public void RedrawFrame()
        {
            //
            //Stop image re-draw if frame is null or redraw process was not finished (is not null)
            //
            if (_currentFrame == null || _timer != null || _stopDrawing)
            {
                return;
            }

            // The timer fires once after the 100 ms due time; the Int32.MaxValue period means it
            // does not fire again in practice. The callback runs on a thread-pool thread.
            _timer = new System.Threading.Timer(Redraw2D, null, 100, Int32.MaxValue);
        }

        /// <summary>
        /// Called from Draw and from the timer callback. Disposing the timer first reopens
        /// RedrawFrame for new requests and cancels a pending delayed redraw when Draw paints
        /// directly.
        /// </summary>
        private void PaintImageFrame()
        {
            //
            //Dispose timer (time is up, we are going to process the current call)
            //
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }

            //
            //Return if frame is null or image redraw has been stopped
            //
            if (_currentFrame == null || _stopDrawing)
            {
                return;
            }

            Image2DData image2DData = _2dImage.PrepareBitmap(
                _currentFrame,
                _palette,
                _mask,
                _session.Masks,
                GetContentVisibleRect(),
                 _frameNo);
            // Saved so that GetPoint can convert canvas pixels back to sensels.
            senselSize = image2DData.UnitDrawSize;
            _contentCanvas.Show(image2DData.Bitmap);
        }

        /// <summary>
        /// Converts the cursor to a frame sensel by dividing by the sensel pixel size, then undoing
        /// the flip and rotation. Example: frame 40x30, sensel 20x20 px, 90 degrees, no flip, mouse
        /// (100,60) gives x=5, y=3, which returns (3, 30-5-1) = (3,24). Any rotation other than 90,
        /// 180 or 270 is treated as 0.
        /// </summary>
        private Point GetPoint()
        {
            if (_preferences == null)
            {
                return new Point();
            }
            var frameSize = Session.FrameSize;
            var mousePos = _contentCanvas.PointToClient(Control.MousePosition);
            int y = SafeConvert(mousePos.Y / senselSize.Height);
            int x = SafeConvert(mousePos.X / senselSize.Width);
            if (!_preferences.Flip)
            {
                if (_preferences.RotateDegree == 90)
                {
                    return new Point(y, frameSize.Height - x - 1);
                }
                if (_preferences.RotateDegree == 180)
                {
                    return new Point(frameSize.Width - x - 1, frameSize.Height - y - 1);
                }
                if (_preferences.RotateDegree == 270)
                {
                    return new Point(frameSize.Width - y - 1, x);
                }
                return new Point(x, y);
            }
            else
            {
                if (_preferences.RotateDegree == 90)
                {
                    return new Point(frameSize.Width - y - 1, frameSize.Height - x - 1);
                }
                if (_preferences.RotateDegree == 180)
                {
                    return new Point(x, frameSize.Height - y - 1);
                }
                if (_preferences.RotateDegree == 270)
                {
                    return new Point(y, x);
                }
                return new Point(frameSize.Width - x - 1, y);
            }
        }

        /// <summary>
        /// NaN, negative values and values above 100000 all become 0; anything else is truncated.
        /// Example: 7.9 becomes 7, -0.5 becomes 0, and infinity (zero sensel size before the first
        /// paint) becomes 0.
        /// </summary>
        private int SafeConvert(double input)
        {
            return double.IsNaN(input)
                || input < 0
                || input > 100000 ? 0
                : Convert.ToInt32(Math.Truncate(input));
        }

        /// <summary>
        /// Computes the canvas size from the zoom, clamps width to 10..6000 and height to 10..4000,
        /// and writes the adjusted zoom back. Example: aspect 1, frame 40x30, zoom 200 gives width
        /// 8000, clamped to 6000 (zoom 150). Height is then 4500, clamped to 4000 (zoom 133.33), so
        /// width becomes 5333. The rotation swap comes after clamping, so a rotated canvas can be
        /// 4000 wide and 6000 tall.
        /// </summary>
        private void UpdateCanvasSize()
        {
            // Returns before Assign has set the device.
            if(_device == null)
            {
                return;
            }
            var rs = Session.FrameSize;
            var aspectX = _preferences.AspectX;
            var aspectY = _preferences.AspectY;
            double zoom = _preferences.ZoomCoef;
            var rotation = _preferences.RotateDegree;
            var set_width = (int)(aspectX * zoom * rs.Width);
            var set_height = (int)(aspectY * zoom * rs.Height);
            if (set_width > 6000)
            {
                set_width = 6000;
                zoom = set_width / (aspectX * rs.Width);
                set_height = (int)(aspectY * zoom * rs.Height);
            }
            else if (set_width < 10)
            {
                set_width = 10;
                zoom = set_width / (aspectX * rs.Width);
                set_height = (int)(aspectY * zoom * rs.Height);
            }
            if(set_height > 4000)
            {
                set_height = 4000;
                zoom = set_height / (aspectY * rs.Height);
                set_width = (int)(aspectX * zoom * rs.Width);
            }
            else if (set_height < 10)
            {
                set_height = 10;
                zoom = set_height / (aspectY * rs.Height);
                set_width = (int)(aspectX * zoom * rs.Width);
            }
            _preferences.ZoomCoef = zoom;
            if (rotation % 180 != 0)
            {
                int temp = set_height;
                set_height = set_width;
                set_width = temp;
            }
            lock (drawLock)
            {
                ContentPanel.ExecuteInUi(() =>
                {
                    Relocate(new Size(set_width, set_height));
                });
            }
        }

        /// <summary>
        /// Resizes the canvas and centers it in the panel when it is smaller, otherwise placing it
        /// at the origin. The scroll position is scaled by the size ratio to keep the same part of
        /// the frame in view. The AutoScrollPosition getter returns negative offsets and the setter
        /// takes positive ones, hence the minus sign. Example: X offset -200 with the canvas going
        /// from 1000 to 2000 wide gives a new X of 400.
        /// </summary>
        private void Relocate(Size frameSize)
        {
            double deltaWidth = (double)frameSize.Width / _contentCanvas.Width;
            double deltaHeight = (double)frameSize.Height / _contentCanvas.Height;
            var autoScrollX = ContentPanel.AutoScrollPosition.X;
            var autoScrollY = ContentPanel.AutoScrollPosition.Y;
            // AutoScroll is off while the canvas moves and is turned back on before the scroll
            // position is restored.
            ContentPanel.AutoScroll = false;
            _contentCanvas.Size = frameSize;
            _contentCanvas.Location = new Point(Math.Max((ContentPanel.Width - _contentCanvas.Width) / 2, 0),
                Math.Max((ContentPanel.Height - _contentCanvas.Height) / 2, 0));
            ContentPanel.AutoScroll = true;
            ContentPanel.AutoScrollPosition = new Point(
                -(int)(autoScrollX * deltaWidth),
                -(int)(autoScrollY * deltaHeight));
            // Schedules a repaint for the new size and rescales the color key to the panel height.
            RedrawFrame();
            UpdateColorKeyModel();
        }

        /// <summary>
        /// Multiplies the zoom by ZoomMinUnit; UpdateCanvasSize may then clamp the result.
        /// </summary>
        private void ZoomIn()
        {
            ApplyZoom(_preferences.ZoomCoef * _preferences.ZoomMinUnit);
        }

        private void ZoomOut()
        {
            ApplyZoom(_preferences.ZoomCoef / _preferences.ZoomMinUnit);
        }

        /// <summary>
        /// The zoom written here may be replaced by the clamped value in UpdateCanvasSize. The
        /// RedrawFrame here and the one in Relocate share one pending timer, so they lead to at
        /// most one delayed repaint.
        /// </summary>
        private void ApplyZoom(double newZoom)
        {
            _preferences.ZoomCoef = newZoom;
            UpdateCanvasSize();
            RedrawFrame();
        }

        /// <summary>
        /// AutoScroll is turned off even when returning early; Relocate turns it on again once the
        /// canvas is sized. Unlike SetBestZoom, only 0 and 180 degrees count as unrotated here.
        /// </summary>
        public void FitToScreen()
        {
            ContentPanel.AutoScroll = false;
            if (_preferences == null)
            {
                return;
            }

            var aspectX = _preferences.AspectX;
            var aspectY = _preferences.AspectY;

            var rs = Session.FrameSize;
            double widthK;
            double heightK;
            if (_preferences.RotateDegree == 0 || _preferences.RotateDegree == 180)
            {
                // Divides in double to avoid integer truncation. Example: panel 800 wide, frame 40
                // wide, aspect 2 gives 800/40/2 = 10.
                widthK = (double)ContentPanel.Width / rs.Width / aspectX;
                heightK = (double)ContentPanel.Height / rs.Height / aspectY;
            }
            else
            {
                widthK = (double)ContentPanel.Width / rs.Height / aspectY;
                heightK = (double)ContentPanel.Height / rs.Width / aspectX;
            }

            _preferences.ZoomCoef = Math.Min(widthK, heightK);
            UpdateCanvasSize();
        }

        /// <summary>
        /// Asks for the session property grid, with a selector that points it at the device's 2D
        /// draw preferences.
        /// </summary>
        void Properties_click(object sender, EventArgs e)
        {
            var ea = new BrisaVo.Core.Forms.SessionPropertyGrid.SessionPropertyGridArgs
            {
                GetModel = d => d.SettingsPack.DrawPrefs2D,
                Player = Player,
            };
            actDispatcher.Dispatch(new ShowSessionPropertyGridCommand(ea));
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Each resize of the parent refits the frame with SetBestZoom.
        /// </summary>
        private void FrameContainer_Resize(object sender, EventArgs e)
        {
            SetBestZoom();
        }

        private void ZoomOut_Click(object sender, EventArgs e)
        {
            ZoomOut();
        }

        private void ZoomIn_Click(object sender, EventArgs e)
        {
            ZoomIn();
        }

        /// <summary>
        /// Runs on the UI thread after a palette change: it redraws the color key and schedules a
        /// repaint of the frame.
        /// </summary>
        private void OnPaletteChanged()
        {
            UpdateColorKeyModel();
            RedrawFrame();
        }

        /// <summary>
        /// Timer callback on a thread-pool thread; it does the delayed paint that RedrawFrame
        /// scheduled.
        /// </summary>
        private void Redraw2D(object state)
        {
            PaintImageFrame();
        }

        private void FitToScreen_click(object sender, EventArgs e)
        {
            FitToScreen();
        }
    }
}
