/*
 * Hosts a ZedGraph chart in the painter's content panel and keeps it in step with a session
 * player. Draw only records the requested frame and sets a flag. A long-running loop started by
 * Assign polls those fields and, when they change, has the current chart drawer recompute the
 * ChartRange and then repaints the pane under a lock. Throttled mouse drags, the wheel, Ctrl key
 * chords and context-menu items shift the window, move the player's position or change the period
 * in the chart preferences. Handlers that use the player, preferences or drawer need Assign to
 * have run first, since those fields start null.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using BrisaVo.Core.Acts;
using BrisaVo.Core.Configs;
using BrisaVo.Core.Extensions;
using BrisaVo.Core.Formula;
using BrisaVo.Core.Forms.SessionPropertyGrid;
using BrisaVo.Core.Models.Preferences;
using BrisaVo.Core.Painters.Charts.QaProfiles;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.Core.Sessions;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Serialization;
using ZedGraph;
using BrisaVo.Core.State;
using BrisaVo.SDK.Tools.Logs;
using BrisaVo.SDK.Extensions;

namespace BrisaVo.Core.Painters.Charts
{
    [SerializationGuid("AE6110DC-DD20-46aa-9F5A-A8C1F2E2A438")]
    [SerializationVersion(1)]
    public class ChartPerformer : BasePainter, IPlayerPerformer, IDisposable, IWindowdPainter
    {
        private readonly IDispatcher dispatcher;
        private ChartPreferences preferences;
        private readonly ZedGraphControl zedGraphControl;
        private readonly ChartPainterControl chartPainterControl;
        private ChartRange chartRange;
        private ISessionPlayer player;
        private IChartDrawer chartDrawer;
        /// <summary>
        /// Taken only around the pane repaint, which runs both on the background loop and from UI
        /// event handlers.
        /// </summary>
        private readonly object lockObj = new object();
        private IEldedexDevice device;
        /// <summary>
        /// Gates only Draw: while set, new frames are not recorded, so the loop sees no change and
        /// stops repainting for playback.
        /// </summary>
        private bool disabled;
        private ISession session;
        /// <summary>
        /// Set on left mouse down and advanced to endDragPoint after each applied drag, so every
        /// throttled OnDrag shifts only by the movement since the previous one.
        /// </summary>
        private Point beginDragPoint;
        /// <summary>
        /// Funnels left-button mouse moves into OnDrag, so the range is not recalculated on every
        /// move event.
        /// </summary>
        private readonly Throttler throttler;
        private Point endDragPoint;
        private ChartDrawerFactory chartDrawerFactory;
        /// <summary>
        /// Non-null once the redraw loop has started, which stops Async_Draw from starting a second
        /// one. The loop clears it when it exits.
        /// </summary>
        private Task<Task> task;
        /// <summary>
        /// Last frame passed to Draw; the loop compares it with drawnFrameNo to decide whether to
        /// repaint.
        /// </summary>
        private int currentFrameNo;
        private bool updated;
        private int drawnFrameNo;
        private readonly ILogger logger;

        /// <summary>
        /// Builds the chart control hidden, styles the pane and wires the input events. Nothing is
        /// drawn until Assign supplies a player and a drawer.
        /// </summary>
        public ChartPerformer(Control parent) : base(parent)
        {
            dispatcher = Di.Get<IDispatcher>();

            logger = Di.Get<ILogger>();
            
            chartPainterControl = new ChartPainterControl {Visible = false};
            zedGraphControl = chartPainterControl.ZedGraphControl;

            zedGraphControl.GraphPane.Chart.Fill = new Fill(Color.White, Color.FromArgb(220, 220, 255), 45F);
            zedGraphControl.GraphPane.Title.IsVisible = false;
            zedGraphControl.GraphPane.Legend.FontSpec.Size = 16F;
            zedGraphControl.GraphPane.Legend.Border.IsVisible = false;

            ContentPanel.Controls.Add(chartPainterControl);
            chartPainterControl.Dock = DockStyle.Fill;

            zedGraphControl.ContextMenuBuilder += OnContextMenuBuilderEvent;
            zedGraphControl.MouseDownEvent += OnZedMouseDownEvent;
            zedGraphControl.MouseMoveEvent += OnZedMouseMoveEvent;
            zedGraphControl.KeyDown += OnKeyDown;
            zedGraphControl.MouseWheel += OnMouseWheel;
            // Turns off ZedGraph's own wheel zoom so that OnMouseWheel alone handles the wheel and
            // moves the frame window instead of scaling the axes.
            zedGraphControl.IsEnableWheelZoom = false;

            parent.VisibleChanged += (sender, args) =>
            {
            };
            
            chartPainterControl.ChartTypeChanged += OnChartTypeChanged;

            throttler = Throttler.Create(OnDrag, 200);
        }

        public Control Window
        {
            get { return ParentControl; }
        }

        public string Name
        {
            get { return Performer.CHARTS; }
        }

        /// <summary>
        /// Order matters: the session and device come first, then the preferences and drawer built
        /// from them, then an empty range. The loop is started and a first calculation and paint
        /// run at once, so the chart is not blank until the loop's first tick.
        /// </summary>
        public void Assign(ISessionPlayer player, IFormulaPack formulaPack)
        {
            base.Assign(player);

            this.player = player;
            session = player.GetSession();
            device = Session.Device;

            var preferences = device.SettingsPack;
            this.preferences = preferences.ChartPrefs;

            chartPainterControl.Init();
            zedGraphControl.Show();
            chartDrawerFactory = new ChartDrawerFactory(zedGraphControl.GraphPane, device.SettingsPack, device.Settings,
                session);
            chartDrawer = chartDrawerFactory.Create(EldedexConfig.Chart.ChartType);
            // Frame 0 and a zero period; the first Calc overwrites every part of the range.
            chartRange = new ChartRange(0, 0);

            Async_Draw();

            // Calc must come before the paint, because the paint reads TheorethicalTimeRange,
            // which only Calc fills.
            OnViewRangeChanged(drawnFrameNo, 0);
            OnViewRangeChanged(chartRange);
        }

        /// <summary>
        /// Kept cheap for the player's per-frame calls. Nothing is painted here; the loop picks the
        /// frame up on its next tick.
        /// </summary>
        public void Draw(int frameNo)
        {
            if (disabled)
                return;

            updated = true;
            currentFrameNo = frameNo;
        }

        private void Async_Draw()
        {
            if (task != null)
                return;

            // StartNew with an async delegate yields a Task<Task> whose outer task finishes at the
            // first await. The field serves only as a started marker and is never awaited.
            task = Task.Factory.StartNew(Async, CancellationToken.None, TaskCreationOptions.LongRunning,
                TaskScheduler.Default);
        }

        /// <summary>
        /// Each pass waits 500 ms, repaints if needed, then waits 40 ms, so at most one repaint
        /// happens per 540 ms. If Draw(10) and Draw(11) both arrive within one pass, only frame 11
        /// is drawn. The loop runs while IsActive holds.
        /// </summary>
        private async Task Async()
        {
            while (IsActive)
            {
                await Task.Delay(500).ConfigureAwait(false);

                // first draw
                if (updated || drawnFrameNo!=currentFrameNo)
                {
                    // The flag is cleared before currentFrameNo is read, so a Draw arriving during
                    // this repaint sets it again and is drawn on the next pass.
                    updated = false;
                    drawnFrameNo = currentFrameNo;
                    OnViewRangeChanged(drawnFrameNo, 0);
                    OnViewRangeChanged(chartRange);
                }

                await Task.Delay(40).ConfigureAwait(false);
            }

            // Allows a later Async_Draw to start a fresh loop once IsActive has turned false.
            task = null;
        }

        /// <summary>
        /// Repaints with the stored range without recalculating it.
        /// </summary>
        private void RedrawChart()
        {
            OnViewRangeChanged(chartRange);
        }

        public void Disable()
        {
            disabled = true;
        }

        public void Enable()
        {
            disabled = false;
        }

        /// <summary>
        /// The player's status is read fresh from player.Status at each calculation, so no state is
        /// kept here.
        /// </summary>
        public void ChangeStatus(PlayerStatus status)
        {
        }

        /// <summary>
        /// A move counts as a drag only while the left button is held. Returning true tells
        /// ZedGraph the event is handled, so its own drag handling does not run.
        /// </summary>
        private bool OnZedMouseMoveEvent(ZedGraphControl sender, MouseEventArgs e)
        {
            bool isDragging = e.Button == MouseButtons.Left;
            
            if (isDragging)
            {
                endDragPoint = new Point(e.X, e.Y);
                throttler.HandleEvent();
            }

            return true;
        }

        private void OnDrag()
        {
            var shift = getShift(endDragPoint, beginDragPoint);
            OnViewRangeChanged(chartRange.CurrentFrameNo, shift);
            OnViewRangeChanged(chartRange);
            beginDragPoint = endDragPoint;
        }

        /// <summary>
        /// The pixel movement is converted into a fraction of the plot width, then into frames of
        /// the current window. With a 400 px plot, a 40 px drag to the left gives 0.1, and 500
        /// visible frames give a shift of +50, toward later frames. Dragging right gives a negative
        /// shift.
        /// </summary>
        private int getShift(Point currPoint, Point prevPoint)
        {
            float pixelCoef = (prevPoint.X - currPoint.X) / zedGraphControl.GraphPane.Chart.Rect.Width;
            var count = chartRange.FrameRange.Count;
            var shift = Convert.ToInt32(count * pixelCoef);
            return shift;
        }

        private void OnChartTypeChanged(object sender, EventArgs args)
        {
            // Only the drawer is replaced. The existing chartRange is handed to the new drawer's
            // Calc, so the window position carries over.
            chartDrawer = chartDrawerFactory.Create(EldedexConfig.Chart.ChartType);
            // The new drawer calculates its range before it paints, as in the redraw loop.
            OnViewRangeChanged(currentFrameNo, 0);
            RedrawChart();
        }

        /// <summary>
        /// Works only when the player status is None. Each notch pans by a tenth of the visible
        /// frames. With fewer than 10 frames, integer division makes the step 0.
        /// </summary>
        private void OnMouseWheel(object sender, MouseEventArgs e)
        {
            if (player.Status != PlayerStatus.None)
                return;

            var step = chartRange.FrameRange.Count / 10;
            var shift = e.Delta > 0 ? step : -step;

            int oldFrom = chartRange.FrameRange.From;
            OnViewRangeChanged(chartRange.CurrentFrameNo, shift);

            int newFrom = chartRange.FrameRange.From;
            // If From moved by no more than about two frames, the window could not pan, for
            // example because it is clamped at the start. In that case the wheel moves the
            // player's position instead. With 500 visible frames, the position goes from 300 to
            // 250 on a wheel-up.
            bool isSameRange = oldFrom.IsBetween(newFrom - 2, newFrom + 2);

            if (isSameRange)
            {
                var currFrameNo = chartRange.CurrentFrameNo - shift;
                SetCurrFrameNo(currFrameNo);
            }
            else
            {
                OnViewRangeChanged(chartRange);
            }
        }

        /// <summary>
        /// Takes the period from the preferences and the status from the player, and passes the
        /// previous range so the drawer can keep the window position. This runs outside lockObj.
        /// </summary>
        private void OnViewRangeChanged(int currFrameNo, int shift)
        {
            var args = new CalcChartPositionArgs
            {
                VisibleDurationSec = preferences.PeriodSec,
                CurrentFrameNo = currFrameNo,
                PlayerStatus = player.Status,
                Shift = shift
            };
            chartRange = chartDrawer.Calc(args, chartRange);;
        }

        /// <summary>
        /// Rebuilds the whole pane for the given range. The X axis spans the theoretical time
        /// range, not only the frames that hold data. A 60 s period gives 5 s major and 1 s minor
        /// ticks; 30 s gives 2.5 s and 0.5 s. Each Y-axis limit is either fixed from the
        /// preferences or left automatic. The drawer then adds the curves, and Invalidate schedules
        /// the screen update.
        /// </summary>
        private void OnViewRangeChanged(ChartRange range)
        {
            lock (lockObj)
            {
                var myPane = zedGraphControl.GraphPane;

                myPane.CurveList.Clear();
                myPane.GraphObjList.Clear();
                myPane.XAxis.Title.Text = chartDrawer.GetXAxisTitle;
                myPane.XAxis.Scale.Min = range.TheorethicalTimeRange.From;
                myPane.XAxis.Scale.Max = range.TheorethicalTimeRange.To;
                myPane.XAxis.Scale.MajorStep = preferences.PeriodSec/12.0;
                myPane.XAxis.Scale.MinorStep = myPane.XAxis.Scale.MajorStep / 5.0;

                myPane.YAxis.Title.Text = chartDrawer.GetYAxisTitle;
                myPane.YAxis.Scale.MinAuto = !preferences.UseFixedMin;
                if (preferences.UseFixedMin)
                {
                    myPane.YAxis.Scale.Min = preferences.FixedMin;
                }

                myPane.YAxis.Scale.MaxAuto = !preferences.UseFixedMax;
                if (preferences.UseFixedMax)
                {
                    myPane.YAxis.Scale.Max = preferences.FixedMax;
                }

                chartDrawer.Draw(range);

                zedGraphControl.Invalidate();
            }
        }
        
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Equality requires Ctrl alone; Ctrl+Shift or Ctrl+Alt chords are ignored.
            var activeControl = Keys.Control;

            if (e.Modifiers == activeControl)
            {
                if (e.KeyCode == Keys.D0)
                {
                    ResetChartPeriod();
                }
                else if (e.KeyCode == Keys.OemMinus)
                {
                    OnOutSideInZoomChartPeriod();
                }
                else if (e.KeyCode == Keys.Oemplus)
                {
                    OnPlusZoomChartPeriod();
                }
            }
        }

        /// <summary>
        /// A left click records the drag start and also moves the player to the clicked X value, so
        /// every drag begins with a seek.
        /// </summary>
        private bool OnZedMouseDownEvent(ZedGraphControl sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                beginDragPoint = new Point(e.X, e.Y);

                // GetCoord yields (0, 0) when the point is outside every chart rectangle, so such
                // a click seeks to X = 0.
                var point = GetCoord(e.Location);
                var frameNo = GetFrameNo(Session, point.X);
                SetCurrFrameNo(frameNo);
            }

            return true;
        }

        /// <summary>
        /// ReverseTransform converts the pixel location into the pane's X and Y axis values.
        /// </summary>
        private PointD GetCoord(PointF e)
        {
            var graph = zedGraphControl.MasterPane.FindChartRect(e);
            PointD coords;
            if (graph != null)
            {
                double value1;
                double value2;
                graph.ReverseTransform(e, out value1, out value2);
                coords = new PointD(value1, value2);
            }
            else
            {
                coords = new PointD(0, 0);
            }

            return coords;
        }

        private void SetCurrFrameNo(int frameNo)
        {
            player.SetCurrentPosition(frameNo);
            player.ReDraw();
        }

        /// <summary>
        /// Calibration sessions plot against the frames' Psi values rather than time, so the
        /// clicked X is matched against Psi. Other sessions look the frame up by time.
        /// </summary>
        private int GetFrameNo(ISessionData facetDataAccessor, double time)
        {
            var d = facetDataAccessor as CalibrationSessionData;

            if (d != null)
                return GetCalibrationFrameNo(d, time);
            return session.FindFrameNoByTime(time);
        }

        /// <summary>
        /// A linear scan over the frames in order returns the index whose Psi is nearest to the
        /// value, assuming Psi increases with the index. With Psi values 0, 10 and 20, the value 14
        /// returns 1 and 16 returns 2. A value below the first Psi returns 0, and a value past the
        /// last returns the last index. With no frames, the result is -1.
        /// </summary>
        private int GetCalibrationFrameNo(ISessionData d, double time)
        {
            double timeSec = 0;
            for (int i = 0; i < d.FramesCount; i++)
            {
                double x = ((CalibrationFrame) d.GetFrame(i)).Psi;

                if (time < x && i == 0)
                {
                    return 0;
                }

                if (time > timeSec && time < x)
                {
                    if (time - timeSec < x - time)
                    {
                        return i - 1;
                    }

                    return i;
                }

                timeSec = x;
            }

            return d.FramesCount - 1;
        }

        /// <summary>
        /// With Ctrl held, the keystrokes are sent and ZedGraph's menu is left untouched. Otherwise
        /// ZedGraph's own items are cleared and replaced. The dev-mode item opens the QA profile
        /// form. The item built as oem lengthens the period, the plus-zoom item shortens it, and
        /// the reset item restores the default. Only the plus-zoom item registers real shortcut
        /// keys; the others only display a shortcut.
        /// </summary>
        private void OnContextMenuBuilderEvent(ZedGraphControl sender, ContextMenuStrip menuStrip, Point mousePt,
            ZedGraphControl.ContextMenuObjectState objState)
        {
            bool isControlPressed = (Control.ModifierKeys & Keys.Control) == Keys.Control;

            if (isControlPressed)
            {
                SendKeys.Send(Csb.fv(3412107960));
                return;
            }

            menuStrip.Items.Clear();

            var editMenuItem_click = new ToolStripMenuItem("Свойства графика");
            editMenuItem_click.Click += chartSettingsMenuItem_Click;
            menuStrip.Items.Add(editMenuItem_click);

            if (EldedexConfig.App.DevMode)
            {
                var debug = new ToolStripMenuItem(Csb.fv(3412107956));
                debug.Click += DebugOnClick;
                menuStrip.Items.Add(debug);
            }

            var plusZoom_click = new ToolStripMenuItem("Увеличить период графика", null, OnPlusZoomChartPeriod)
            {
                ShortcutKeyDisplayString = Csb.fv(3412107975),
                ShortcutKeys = Keys.Control | Keys.Oemplus
            };
            menuStrip.Items.Add(plusZoom_click);

            var oem = new ToolStripMenuItem(Csb.fv(3412107988))
            {
                ShortcutKeyDisplayString = Csb.fv(3412108133)
            };
            oem.Click += OemOnClick;
            menuStrip.Items.Add(oem);

            var resetZoom_click = new ToolStripMenuItem(Csb.fv(3412108146), null, OnResetChartPeriod)
            {
                ShortcutKeyDisplayString = Csb.fv(3412108167)
            };
            menuStrip.Items.Add(resetZoom_click);
        }

        /// <summary>
        /// Shortens the period by ZoomCoef, with a floor of 1 s and truncation toward zero. Period
        /// 60 with coef 2 gives 30, and 5 gives 2. The player's ReDraw brings the new period into
        /// effect.
        /// </summary>
        private void OnPlusZoomChartPeriod()
        {
            if (Session == null)
                return;
                
            var period = preferences.PeriodSec;
            
            preferences.PeriodSec = Math.Max(1, (int)(period / preferences.ZoomCoef));
            player.ReDraw();
        }

        /// <summary>
        /// Opens the QA profile form for the current session's device through the dispatcher.
        /// </summary>
        private void OemOnClick()
        {
            var model = new ChartQaProfileArgs {Device = player.GetSession().Device};
            dispatcher.Dispatch(Command.ShowForm(typeof(ChartQaProfilePresenter), model));
        }


        /// <summary>
        /// Lengthens the period by ZoomCoef, but by at least 1 s, and caps it at the session
        /// duration rounded down plus 1. For period 30, coef 2 and a 45.3 s session, the cap is 46,
        /// so max(60, 31) is cut to 46. A result that is not larger than the current period leaves
        /// it unchanged, yet the player still redraws.
        /// </summary>
        private void OnOutSideInZoomChartPeriod()
        {
            if (Session == null)
                return;

            var durationSec = (int) (Session.GetDurationTime().TotalSeconds + 1);

            int newPeriod = Math.Min(durationSec,
                Math.Max((int) (preferences.PeriodSec*preferences.ZoomCoef),
                    preferences.PeriodSec + 1));

            var isChanged = newPeriod > preferences.PeriodSec;
            if (isChanged)
            {
                preferences.PeriodSec = newPeriod;
            }

            player.ReDraw();
        }

        /// <summary>
        /// Only the preference changes here. The new period shows at the next calculation and
        /// repaint.
        /// </summary>
        private void ResetChartPeriod()
        {
            preferences.PeriodSec = preferences.DefaultPeriodSec;
        }

        /// <summary>
        /// Opens the session property grid on the chart preferences that GetModel selects from the
        /// settings pack, together with the player.
        /// </summary>
        private void OpenPropsForm()
        {
            var model = new SessionPropertyGridArgs
            {
                GetModel = x => x.SettingsPack.ChartPrefs,
                Player = player
            };

            dispatcher.Dispatch(new ShowSessionPropertyGridCommand(model));
        }

        public void Dispose()
        {
            zedGraphControl?.Dispose();
            chartPainterControl?.Dispose();
        }

        private void chartSettingsMenuItem_Click(object sender, EventArgs e)
        {
            OpenPropsForm();
        }

        private void DebugOnClick(object sender, EventArgs e)
        {
            OemOnClick();
        }

        /// <summary>
        /// This EventArgs overload lengthens the period, while the parameterless OemOnClick opens
        /// the QA profile form.
        /// </summary>
        private void OemOnClick(object sender, EventArgs e)
        {
            OnOutSideInZoomChartPeriod();
        }

        private void OnPlusZoomChartPeriod(object sender, EventArgs e)
        {
            OnPlusZoomChartPeriod();
        }

        private void OnResetChartPeriod(object sender, EventArgs e)
        {
            ResetChartPeriod();
        }
    }
}
