/*
 * Hosts a ZedGraph chart in a painter window and redraws it from the session player's current
 * position. Assign must run before any drawing: it takes the device's chart preferences and the
 * chart-time archive, and picks a line drawer by chart type. Each Draw gets a new ChartPosition
 * from the position calculator, plots the curves of every active selection mask over its frame
 * range, then resets the axes and a vertical marker at the current time. Clicks, drags and the
 * wheel turn screen positions into frame indexes and move the player, while keys and a context
 * menu change the display period stored in the chart preferences.
 */
using BrisaVo.SDK.Devices;
namespace BrisaVo.Core.Painters.Charts
{
    using System;
    using System.Drawing;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using Core.Acts;
    using Core.Devices;
    using Core.Extensions;
    using Core.Formula;
    using Core.Forms.SessionPropertyGrid;
    using Core.Masks;
    using Core.Models;
    using Core.Models.Preferences;
    using Core.SessionPlayers;
    using Core.State;
    using Core.Visualization;
    using QaProfiles;
    using SDK.Calibration;
    using SDK.Configs;
    using SDK.Exceptions;
    using SDK.Extensions;
    using SDK.Models;
    using SDK.Serialization;
    using ZedGraph;
    using BrisaVo.Core.Sessions;
    using Core.Formula.ChartTime;
    
    [SerializationGuid("AE6110DC-DD20-46aa-9F5A-A8C1F2E2A438")]
    [SerializationVersion(1)]
    internal partial class ChartPainter : BasePainter, IWindowdPainter
    {
        private readonly IDispatcher dispatcher;
        
        /// <summary>
        /// Zoom and reset write PeriodSec on this object, which Assign takes from the device
        /// settings pack.
        /// </summary>
        private ChartPreferences chartPrefs;
        
        private readonly ZedGraphControl zedGraph;

        private readonly ChartPainterControl painterControl;
        
        private ChartPosition chartPosition;
        
        /// <summary>
        /// Filled lazily on the first UpdateAxes and not cleared anywhere in this class, so the
        /// Y-axis label keeps the units found on the first call.
        /// </summary>
        private string cachedUnitsLabel;

        private ISessionPlayer player;
        
        private IChartLineDrawer lineDrawer;
        
        private IEldedexDevice device;

        private ChartTimeFormulaArchive chartTimeArchive;
        
        /// <summary>
        /// While set, Redraw returns at once, so curves, axes and chartPosition all stay as they
        /// were.
        /// </summary>
        private bool disabled;

        private readonly ChartPositionCalculator positionCalculator;
        
        public ChartPainter(Control parent, IDispatcher dispatcher)
            : base(parent)
        {
            this.dispatcher = dispatcher;
            this.positionCalculator = new ChartPositionCalculator();
            this.painterControl = new ChartPainterControl(dispatcher) { Visible = false };
            this.zedGraph = this.painterControl.ZedGraphControl;
            this.zedGraph.GraphPane.Chart.Fill = new Fill(Color.White, Color.FromArgb(220, 220, 255), 45F);
            this.zedGraph.GraphPane.Title.IsVisible = false;
            this.zedGraph.GraphPane.Legend.FontSpec.Size = 16F;
            this.zedGraph.GraphPane.Legend.Border.IsVisible = false;
            this.ContentPanel.Controls.Add(this.painterControl);
            this.painterControl.Dock = DockStyle.Fill;
            this.zedGraph.ContextMenuBuilder += this.BuildContextMenu;
            this.zedGraph.MouseDownEvent += this.OnMouseDown;
            this.zedGraph.MouseMoveEvent += this.OnMouseMove;
            this.zedGraph.KeyDown += this.OnKeyDown;
            this.zedGraph.MouseWheel += this.OnMouseWheel;
            // Built-in wheel zoom is off so that OnMouseWheel can use the wheel to step through
            // time instead.
            this.zedGraph.IsEnableWheelZoom = false;
            GraphPane pane = this.zedGraph.GraphPane;
            pane.Title.Text = PainterText;
            // A zero-length placeholder line sits in GraphObjList until UpdateAxes clears the list
            // and adds the time marker.
            pane.GraphObjList.Add(new LineObj(0, 0, 0, 0));
        }
        
        public Control Window => this.ParentControl;

        public string Name
        {
            get => ChartPainterName;
        }

        private void OnMouseWheel(object sender, MouseEventArgs e)
        {
            // Wheel scrolling only works while the player is stopped.
            if (player.State != PlayerStatus.Stop)
            {
                return;
            }
            int shift = positionCalculator.CalcWheelShift(e.Delta > 0, Session, chartPrefs.PeriodSec);
            // The flag is set on the current position object before the player moves, so it
            // reaches the next CalcPosition as the old position.
            chartPosition.RequireCenter = true;
            player.SetCurrentPosition(chartPosition.Position + shift);
            player.ReDraw();
        }
        
        /// <summary>
        /// Until this runs, player, device, prefs, archive and drawer are null, so Draw must not be
        /// called first. The position starts at frame 0 with a zero period.
        /// </summary>
        public void Assign(ISessionPlayer player, IFormulaArchivePack formulaArchivePack)
        {
            base.Assign(player);
            this.player = player;
            this.device = this.Session.Device;
            SettingsPack settings = this.device.SettingsPack;
            this.chartPrefs = settings.ChartPrefs;
            this.painterControl.Init(settings);
            this.zedGraph.Show();
            this.chartTimeArchive = formulaArchivePack.GetFormulaArchive<ChartTimeFormulaArchive>();
            // CreateLineDrawer reads chartPrefs and device, so both must be set before this line.
            this.lineDrawer = CreateLineDrawer(chartPrefs.ChartType, formulaArchivePack);
            this.chartPosition = new ChartPosition(0, 0);
        }
        
        public void Draw(int currentPosition)
        {
            Redraw(currentPosition);
        }

        private void Redraw(int currentPosition)
        {
            if (this.disabled)
            {
                return;
            }
            // The position is computed first because DrawLines uses its FrameRange and UpdateAxes
            // uses its TimeRange and VerticalLineTime.
            this.chartPosition = CalcPosition(currentPosition, chartPosition);
            DrawLines(chartPosition.FrameRange);
            this.UpdateAxes();
        }

        /// <summary>
        /// Redraws at the position already held, without moving the player.
        /// </summary>
        private void Redraw()
        {
            this.Redraw(this.chartPosition.Position);
        }
        
        private void DrawLines(Range range)
        {
            GraphPane pane = this.zedGraph.GraphPane;
            // Curves are cleared first so each redraw holds only what the drawers add for the
            // current masks.
            pane.CurveList.Clear();
            foreach (DrawnMask mask in this.Session.Selections.GetActive())
            {
                this.lineDrawer.Draw(mask, range, pane);
            }
        }
        
        public void Disable()
        {
            this.disabled = true;
        }
        
        public void Enable()
        {
            this.disabled = false;
        }
        
        private bool OnMouseMove(ZedGraphControl sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.MoveToPoint(new PointF(e.X, e.Y));
            }
            return true;
        }

        /// <summary>
        /// Packs period, session, player state and the time archive for the calculator; the
        /// previous position is passed both inside the args and as the second argument.
        /// </summary>
        private ChartPosition CalcPosition(int currentPosition, ChartPosition old)
        {
            var args = new CalcChartPositionArgs
            {
                PeriodSec = this.chartPrefs.PeriodSec,
                SessionData = Session,
                CurrentPosition = currentPosition,
                PlayerStatus = this.player.State,
                ChartTimeFormulaArchive = this.chartTimeArchive,
                Old = old,
            };
            ChartPosition res = this.positionCalculator.Calc(args, old);
            return res;
        }

        private string GetUnitsLabel()
        {
            // Frame 0 decides the units. If it yields an empty label (for example a null frame),
            // the label is recomputed on every call because it stays empty.
            if (this.cachedUnitsLabel.IsEmpty())
            {
                this.cachedUnitsLabel = this.GetUnitsLabel(this.chartPrefs.ChartType, this.Session.GetFrame(0));
            }
            return this.cachedUnitsLabel;
        }
        
        /// <summary>
        /// A CogPosition chart takes the player settings' unit label whatever the frame is.
        /// Otherwise a null frame gives an empty label, AveragePressure shows the frame's Units
        /// value, DispersionIndex shows a percent sign, and other types pick ZoneKg2 for
        /// MeasurementUnit frames and ZoneKg1 for the rest.
        /// </summary>
        private string GetUnitsLabel(ChartTypes chartType, IDataFrame frameInfo)
        {
            string unitsLabel;
            if (chartType == ChartTypes.CogPosition)
            {
                unitsLabel = this.device.SettingsPack.PlayerSettings.GetMeasurementUnitLabel();
            }
            else if (frameInfo == null)
            {
                unitsLabel = string.Empty;
            }
            else
            {
                if (chartType == ChartTypes.AveragePressure)
                {
                    unitsLabel = frameInfo.Units.ToString();
                }
                else if (chartType == ChartTypes.DispersionIndex)
                {
                    unitsLabel = PercentSymbol;
                }
                else
                {
                    unitsLabel = frameInfo.Units == BrisaVoDataUnits.MeasurementUnit ? ZoneKg2 : ZoneKg1;
                }
            }
            return unitsLabel;
        }

        private void UpdateAxes()
        {
            if (this.Session == null)
            {
                return;
            }
            GraphPane pane = this.zedGraph.GraphPane;
            pane.XAxis.Title.Text = this.Session is CalibrationSessionData ? TimeAxisTitleCalibration : TimeAxisTitle;
            pane.XAxis.Scale.Min = this.chartPosition.TimeRange.From;
            pane.XAxis.Scale.Max = this.chartPosition.TimeRange.To;
            // Twelve major ticks per period with five minor steps each: a 60 s period gives 5 s
            // major and 1 s minor ticks.
            pane.XAxis.Scale.MajorStep = this.chartPrefs.PeriodSec / 12.0;
            pane.XAxis.Scale.MinorStep = pane.XAxis.Scale.MajorStep / 5;
            pane.GraphObjList.Clear();
            pane.YAxis.Title.Text = this.GetUnitsLabel();
            // A negative Y minimum is clamped to 0 before the fixed settings apply; when MinAuto
            // is true, AxisChange may still recompute it.
            if (pane.YAxis.Scale.Min < 0)
            {
                pane.YAxis.Scale.Min = 0;
            }
            if (this.chartPrefs.UseFixedMin)
            {
                pane.YAxis.Scale.MinAuto = false;
                pane.YAxis.Scale.Min = this.chartPrefs.FixedMin;
            }
            else
            {
                pane.YAxis.Scale.MinAuto = true;
            }
            if (this.chartPrefs.UseFixedMax)
            {
                pane.YAxis.Scale.MaxAuto = false;
                pane.YAxis.Scale.Max = this.chartPrefs.FixedMax;
                // A fixed maximum below the minimum falls back to auto scaling so the axis is not
                // left inverted.
                if (pane.YAxis.Scale.Max < pane.YAxis.Scale.Min)
                {
                    pane.YAxis.Scale.MaxAuto = true;
                }
            }
            else
            {
                pane.YAxis.Scale.MaxAuto = true;
            }
            // AxisChange runs before the scale is read so that the marker spans the final Y range,
            // auto-scaling included.
            this.zedGraph.AxisChange();
            Scale scale = this.zedGraph.GraphPane.YAxis.Scale;
            // The orange vertical marker runs from the bottom to the top of the Y scale at the
            // position's VerticalLineTime.
            var timeArrow = new LineObj(this.chartPosition.VerticalLineTime, scale.Min, this.chartPosition.VerticalLineTime, scale.Max);
            timeArrow.Line.Color = Color.DarkOrange;
            pane.GraphObjList.Add(timeArrow);
            this.zedGraph.Invalidate();
        }
        
        private IChartLineDrawer CreateLineDrawer(ChartTypes chartType, IFormulaArchivePack archivePack)
        {
            // AveragePressure and AvgPressureToPsi share the same drawer.
            if (chartType == ChartTypes.AveragePressure || chartType == ChartTypes.AvgPressureToPsi)
            {
                return new AverageChartLineDrawer(archivePack);
            }
            if (chartType == ChartTypes.DispersionIndex)
            {
                return new DispersionIndexChartLineDrawer(archivePack);
            }
            if (chartType == ChartTypes.Weight)
            {
                return new WeightChartLineDrawer(chartPrefs.QaProfile, archivePack);
            }
            if (chartType == ChartTypes.CogPosition)
            {
                return new CogChartLineDrawer(device, archivePack);
            }
            // Any chart type not handled above stops Assign with an exception.
            throw new EldedexException(string.Format(UnknownChartTypeFormat, chartType));
        }
        
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // The equality check means only Ctrl alone counts, so Ctrl+Shift combinations are
            // ignored. ResetPeriod only changes the period; the chart picks it up at the next
            // redraw.
            if (e.Modifiers == Keys.Control)
            {
                if (e.KeyCode == Keys.D0)
                {
                    this.ResetPeriod();
                }
                else if (e.KeyCode == Keys.OemMinus)
                {
                    this.ZoomOut();
                }
                else if (e.KeyCode == Keys.Oemplus)
                {
                    this.ZoomIn();
                }
            }
        }
        
        private bool OnMouseDown(ZedGraphControl sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.MoveToPoint(new PointF(e.X, e.Y));
            }
            return true;
        }

        private void MoveToPoint(PointF point)
        {
            // FindChartRect returns null outside the chart area, so clicks there are ignored; only
            // X is converted into the chart's own scale.
            GraphPane gp = this.zedGraph.MasterPane.FindChartRect(point);
            if (gp != null)
            {
                gp.ReverseTransform(point, out double x, out _);
                int framePosition = this.FindFrameIndex(Session, x);
                this.player.SetCurrentPosition(framePosition);
                this.player.ReDraw();
            }
        }
        
        /// <summary>
        /// Does a linear scan that stops once the distance starts growing, so it relies on frame
        /// times increasing. With frames at 0, 400 and 800 ms and x = 0.5, the distances are 500,
        /// 100 and 300, and index 1 is returned. An empty session gives -1.
        /// </summary>
        private int FindFrameIndex(ISessionData session, double x)
        {
            // On calibration charts the X axis holds pressure, not time.
            if (session is CalibrationSessionData calibSession)
            {
                return this.FindCalibrationFrameIndex(calibSession, x);
            }
            int index = 0;
            double minDistance = double.MaxValue;
            while (index < session.FramesCount)
            {
                // x is in seconds, so it is multiplied by 1000 to compare with milliseconds from
                // start.
                double distance = Math.Abs(session.GetTimeFromStart(index).TotalMilliseconds - x * 1000);
                if (distance > minDistance)
                {
                    return index - 1;
                }
                minDistance = distance;
                index++;
            }
            return index - 1;
        }
        
        /// <summary>
        /// Finds the frame whose Psi is nearest to the pressure, assuming Psi rises with the index.
        /// With Psi 10, 20, 30 and pressure 24, the bracket 20..30 is found at index 2; since 4
        /// &lt; 6, index 1 is returned. Pressures below the first frame give 0 and pressures above
        /// all frames give the last index.
        /// </summary>
        private int FindCalibrationFrameIndex(ISessionData sessionData, double pressure)
        {
            double prevPressure = 0;
            int index = 0;
            while (index < sessionData.FramesCount)
            {
                // The cast assumes every frame of a calibration session is a CalibrationFrame.
                double framePressure = ((CalibrationFrame)sessionData.GetFrame(index)).Psi;
                if (pressure < framePressure && index == 0)
                {
                    return 0;
                }
                if (pressure > prevPressure && pressure < framePressure)
                {
                    if (pressure - prevPressure < framePressure - pressure)
                    {
                        return index - 1;
                    }
                    return index;
                }
                prevPressure = framePressure;
                index++;
            }
            return sessionData.FramesCount - 1;
        }

        private void BuildContextMenu(ZedGraphControl sender, ContextMenuStrip menu, Point point, ZedGraphControl.ContextMenuObjectState state)
        {
            // With Ctrl held, no menu is built; the copy key is sent instead.
            if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
            {
                SendKeys.Send(CopyClipboardKeyName);
                return;
            }
            // ZedGraph's default items are removed, so only the items below appear.
            menu.Items.Clear();
            menu.Items.Add(new ToolStripMenuItem(EditMenuItemText, null, this.OnEditClick));
            if (Config.App.DevMode)
            {
                menu.Items.Add(new ToolStripMenuItem(QaProfileMenuItemText, null, this.OnQaProfileClick));
            }
            // Only zoom-in sets real ShortcutKeys. The other items show shortcut text only, and
            // OnKeyDown handles those keys.
            menu.Items.Add(new ToolStripMenuItem(ZoomInMenuItemText, null, this.OnZoomInClick) { ShortcutKeys = Keys.Control | Keys.Oemplus, ShortcutKeyDisplayString = ZoomInShortcutText });
            var zoomOutItem = new ToolStripMenuItem(ZoomOutMenuItemText) { ShortcutKeyDisplayString = ZoomOutShortcutText };
            zoomOutItem.Click += this.OnZoomOutClick;
            menu.Items.Add(zoomOutItem);
            menu.Items.Add(new ToolStripMenuItem(SetDefaultPeriodMenuItemText, null, this.OnDefaultPeriodClick) { ShortcutKeyDisplayString = DefaultPeriodShortcutText });
        }
        
        private void ZoomIn()
        {
            if (this.Session == null)
            {
                return;
            }
            // Divides the period by ZoomCoef with a floor of 1 s: 60 s with a coefficient of 1.5
            // becomes 40 s.
            chartPrefs.PeriodSec = Math.Max(1, (int)(chartPrefs.PeriodSec / chartPrefs.ZoomCoef));
            this.player.ReDraw();
        }
        
        private void ShowQaProfile()
        {
            var args = new ChartQaProfileArgs
            {
                Device = this.player.GetSession().Device,
            };
            this.dispatcher.Dispatch(Command.ShowForm(typeof(ChartQaProfilePresenter), args));
        }
        
        private void ZoomOut()
        {
            if (this.Session == null)
            {
                return;
            }
            // The duration is truncated to whole seconds, then 1 is added so the whole session
            // fits in one period.
            int durationSec = (int)(this.Session.GetDurationTime().TotalSeconds + 1);
            // The new period is at least one second longer but capped at the duration. With period
            // 40, coefficient 1.5 and duration 50, it is max(60, 41) = 60, then min(50, 60) = 50.
            // Once the period reaches the duration it no longer grows.
            int newPeriod = Math.Min(durationSec, Math.Max((int)(chartPrefs.PeriodSec * chartPrefs.ZoomCoef), chartPrefs.PeriodSec + 1));
            if (newPeriod > chartPrefs.PeriodSec)
            {
                chartPrefs.PeriodSec = newPeriod;
            }
            this.player.ReDraw();
        }
        
        private void ResetPeriod()
        {
            this.chartPrefs.PeriodSec = this.chartPrefs.DefaultPeriodSec;
        }

        private void ShowPropertyGrid()
        {
            var args = new SessionPropertyGridArgs
            {
                GetModel = d => d.SettingsPack.PlayerSettings,
                Player = player,
            };
            this.dispatcher.Dispatch(BrisaVo.Core.Acts.Command.ShowSessionPropertyGrid(args));
        }
        
        /// <summary>
        /// This hides rather than overrides the base method, so a call made through a BasePainter
        /// reference runs the base Dispose instead. Only the two chart controls are disposed here.
        /// </summary>
        public new void Dispose()
        {
            this.zedGraph?.Dispose();
            this.painterControl?.Dispose();
        }
        
        /// <summary>
        /// Completes at once and ignores the act.
        /// </summary>
        public new Task Execute(IAct act)
        {
            var task = Task.FromResult(0);
            return task;
        }

        private void OnEditClick(object sender, EventArgs e)
        {
            this.ShowPropertyGrid();
        }
        
        private void OnQaProfileClick(object sender, EventArgs e)
        {
            this.ShowQaProfile();
        }
        
        private void OnZoomInClick(object sender, EventArgs e)
        {
            this.ZoomIn();
        }
        
        private void OnZoomOutClick(object sender, EventArgs e)
        {
            this.ZoomOut();
        }
        
        private void OnDefaultPeriodClick(object sender, EventArgs e)
        {
            this.ResetPeriod();
        }
    }
}
