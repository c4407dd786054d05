/*
 * UI tests that replay a five-frame recorded session through SessionPlayer into painters placed on
 * panels of a shown WinForms form. After replay they inspect the drawn bitmaps, charts, grids,
 * status strip and store state. The constructor registers the core IoC module, a recording logger
 * and a FormStore whose reducer counts acts and lists their codes, so tests can wait on acts
 * through the store's state. Replay pumps the message loop while the player's task runs, because
 * the player hands its work to the form's thread. Tests find controls by type with a recursive
 * search and raise protected input handlers by reflection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using BrisaVo.Core;
using BrisaVo.Core.Acts;
using BrisaVo.Core.Configs;
using BrisaVo.Core.Devices;
using BrisaVo.Core.Extensions;
using BrisaVo.Core.Masks;
using BrisaVo.Core.Models;
using BrisaVo.Core.Painters;
using BrisaVo.Core.Painters.Charts;
using BrisaVo.Core.Painters.Painter2Ds;
using BrisaVo.Core.Painters.Statistics;
using BrisaVo.Core.Painters.StatusBar;
using BrisaVo.Core.Painters.TrackBars;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.Core.Sessions;
using BrisaVo.Core.State;
using BrisaVo.Core.Visualization;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Calibration.Sensor;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Tools.Logs;
using Unity;
using Xunit;
using ZedGraph;

namespace BrisaVo.Tests
{
    /// <summary>
    /// A recorded session replayed through the session player into painters hosted in a WinForms
    /// window, the store composed as a host composes it.
    /// </summary>
    public class PainterTests : IDisposable
    {
        /// <summary>
        /// The plate is 24x16 sensels. The peak's path (x 8 to 12 on row 10), MaskArea and the
        /// background probe at (20, 2) all lie inside it.
        /// </summary>
        private static readonly Size PlateSize = new Size(24, 16);
        /// <summary>
        /// Frames are 40 ms apart, so the last of the five is at 160 ms. The status bar and chart
        /// time checks rely on this.
        /// </summary>
        private const int FramesCount = 5;
        /// <summary>
        /// This is the peak sensel's value. Its eight neighbours get Peak / 2 = 45.
        /// </summary>
        private const ushort Peak = 90;
        /// <summary>
        /// The area spans x and y 1 to 5. It lies left of and above the pressed sensels (x 7 to 13,
        /// y 9 to 11), so the mask never covers pressure.
        /// </summary>
        private static readonly Rectangle MaskArea = new Rectangle(1, 1, 5, 5);

        private readonly Form form;
        /// <summary>
        /// The store's dispatcher and the store itself, as command subscriber, are registered in
        /// the container for the painters to resolve.
        /// </summary>
        private readonly FormStore<HostState> store;
        private readonly RecordingLogger logger = new RecordingLogger();
        private readonly IDispatcher dispatcher;
        private readonly SessionPlayer player;
        private readonly Session session;

        /// <summary>
        /// The container is static, so each test's constructor registers its own logger, dispatcher
        /// and subscriber. It also builds a fresh form and session.
        /// </summary>
        public PainterTests()
        {
            IocCoreModule.Register();
            Ioc.Container.RegisterInstance<ILogger>(logger);
            store = new FormStore<HostState>(new HostReducer());
            dispatcher = store.Dispatcher;
            Ioc.Container.RegisterInstance<IDispatcher>(dispatcher);
            Ioc.Container.RegisterInstance<ICommandSubscriber>(store);

            form = new Form { Width = 800, Height = 600 };
            // The form is shown so its controls get window handles and can draw into bitmaps and
            // handle raised events.
            form.Show();
            // The player's marshaller runs work on the form's thread, invoking across threads when
            // needed. The pumping in Replay lets these invokes complete.
            player = new SessionPlayer(a => { if (form.InvokeRequired) form.Invoke(a); else a(); }, dispatcher);
            session = RecordedSession();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        /// <summary>
        /// Five frames 40 ms apart with a pressure peak that moves right one sensel a frame, a
        /// drawn mask away from the pressure beside the active full-frame one, and a calibration
        /// whose active mask covers the plate.
        /// </summary>
        private static Session RecordedSession()
        {
            // Every sensel of the calibration's mask frame is 1.
            var device = new DeviceEmpty(PlateSize);
            var ones = Enumerable.Repeat((ushort)1, PlateSize.Width * PlateSize.Height).ToArray();
            device.Settings.Cal = new SensorCalibration(new[] { new CalibrationFrame(PlateSize, ones, 1, CalibrationFrameType.Mask, 0) });
            var data = new SessionData(device, "painted", null);
            var start = DateTime.Now;
            for (int f = 0; f < FramesCount; f++)
            {
                // Frame f is stamped f × 40 ms after start, e.g. frame 4 at 160 ms.
                var frame = new Frame(PlateSize, start.AddMilliseconds(f * 40), GainDelay.Empty) { Scale = 1 };
                foreach (var p in PressedSensels(f))
                {
                    // The centre of the 3x3 block gets Peak and the other eight get 45. In frame
                    // 0, for example, (8, 10) holds 90 and its neighbours hold 45.
                    frame.Set(p.X, p.Y, p == PeakAt(f) ? Peak : (ushort)(Peak / 2));
                }
                data.AddFrame(frame);
            }
            data.Comments = "recorded";
            // Magenta is the colour the 2D map test looks for inside MaskArea.
            var left = new DrawnMask(PlateSize, Color.Magenta, "left") { Active = true, Border = true };
            for (int y = MaskArea.Top; y < MaskArea.Bottom; y++)
                for (int x = MaskArea.Left; x < MaskArea.Right; x++)
                    left.Set(x, y, true);
            data.Selections.Add(left);
            // This activates the first selection. The statistics test uses that selection's name
            // to find its row.
            data.Selections[0].Active = true;
            return new Session(data);
        }

        /// <summary>
        /// The peak moves one sensel right per frame along row 10: x = 8 at frame 0 and x = 12 at
        /// frame 4.
        /// </summary>
        private static Point PeakAt(int frame) => new Point(8 + frame, 10);

        /// <summary>
        /// This yields the 3x3 block centred on the peak: nine points, the peak included. That
        /// count is the 9 the statistics test expects.
        /// </summary>
        private static IEnumerable<Point> PressedSensels(int frame)
        {
            var c = PeakAt(frame);
            for (int y = c.Y - 1; y <= c.Y + 1; y++)
                for (int x = c.X - 1; x <= c.X + 1; x++)
                    yield return new Point(x, y);
        }

        private Panel AddPanel()
        {
            var panel = new Panel { Dock = DockStyle.Fill };
            form.Controls.Add(panel);
            return panel;
        }

        /// <summary>
        /// The session is replayed while messages are pumped, until the task finishes or five
        /// seconds pass. Wait then rethrows any fault of the replay as an AggregateException.
        /// </summary>
        private void Replay()
        {
            var task = player.Replay(session);
            Pump(() => task.IsCompleted);
            task.Wait();
        }

        /// <summary>
        /// The message loop runs in 10 ms steps until done holds or the timeout passes, then once
        /// more so work queued during the last step is handled. A timeout raises no error, so the
        /// next assertion fails instead.
        /// </summary>
        private static void Pump(Func<bool> done, int timeoutMs = 5000)
        {
            var until = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!done() && DateTime.Now < until)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Application.DoEvents();
        }

        /// <summary>
        /// This pumps for the full time, because the condition is never true.
        /// </summary>
        private static void Wait(int ms) => Pump(() => false, ms);

        /// <summary>
        /// The search is depth-first over all descendants, and a match's own children are searched
        /// too.
        /// </summary>
        private static IEnumerable<T> Find<T>(Control root) where T : Control
        {
            foreach (Control c in root.Controls)
            {
                if (c is T t)
                    yield return t;
                foreach (var inner in Find<T>(c))
                    yield return inner;
            }
        }

        [Fact]
        public void ReplayDrawsThe2DMapWithMasksAndColourKeyAndThe3DSurface()
        {
            var map = AddPanel();
            var surface = AddPanel();
            player.AddPainter(new Painter2D(map));
            player.AddPainter(new Painter3D(surface));

            Replay();

            // At maps a sensel to the pixel at its centre using the smaller of the two scales. A
            // 480x320 image, for example, gives zoom 20 and maps sensel (20, 2) to pixel (410,
            // 50).
            var image = Snapshot(Find<Paint2DOutput>(map).Single());
            float zoom = Math.Min(image.Width / (float)PlateSize.Width, image.Height / (float)PlateSize.Height);
            Color At(Point sensel) => image.GetPixel((int)((sensel.X + 0.5f) * zoom), (int)((sensel.Y + 0.5f) * zoom));
            var background = At(new Point(20, 2));
            // After replay the map shows the last frame. The final peak differs from the
            // background, while (8, 10), the first frame's peak, is bare again.
            Assert.NotEqual(background, At(PeakAt(FramesCount - 1)));
            Assert.Equal(background, At(PeakAt(0)));
            // MaskArea is scaled to pixels. Magenta must appear inside it and nowhere from two
            // pixels right of it onward.
            var maskArea = new Rectangle((int)(MaskArea.X * zoom), (int)(MaskArea.Y * zoom), (int)(MaskArea.Width * zoom), (int)(MaskArea.Height * zoom));
            Assert.Contains(Color.Magenta.ToArgb(), Colours(image, maskArea));
            Assert.DoesNotContain(Color.Magenta.ToArgb(), Colours(image, new Rectangle(maskArea.Right + 2, 0, image.Width, image.Height)));

            // Both toggles go through the store, so the test pumps until the colour key and the
            // mask manager are visible.
            dispatcher.Dispatch(Command.TOGGLE_COLOR_KEY);
            dispatcher.Dispatch(Command.TOGGLE_MASK_MANAGER);
            Pump(() => Find<ColorKeyControl>(map).Any(c => c.Visible) && Find<MaskManagerControl>(map).Any(c => c.Visible));

            // The first and last palette colours must each appear in the colour key's picture
            // within the tolerance of Near.
            var key = (Bitmap)Find<PictureBox>(Find<ColorKeyControl>(map).Single()).Single().Image;
            var keyColours = Colours(key, new Rectangle(Point.Empty, key.Size)).Select(Color.FromArgb).ToList();
            var palette = session.Device.GetActivePalette();
            Assert.All(new[] { palette.colors.First(), palette.colors.Last() }, c => Assert.Contains(keyColours, k => Near(k, Color.FromArgb(c))));
            // The mask manager's grid must list the drawn mask by its name.
            var masks = Find<DataGridView>(Find<MaskManagerControl>(map).Single()).Single().Rows.Cast<DataGridViewRow>();
            Assert.Contains(masks, r => r.Cells.Cast<DataGridViewCell>().Any(c => Equals(c.Value, "left")));
            // The 3D surface is drawn on the Managed DirectX stand-in, which rejects draws that
            // leave its buffers; Painter3D logs a rejected draw.
            Assert.Empty(logger.Records);
        }

        [Fact]
        public void EveryChartTypeOfBothChartGenerationsIsDrawnFromTheSessionsFrames()
        {
            // Config is static, so the app config is restored in finally and the chart type is
            // reset there too.
            var appConfig = Config.App;
            // Developer mode offers every chart type in the chart's type box.
            Config.Set(new AppConfig(true, false, string.Empty));
            try
            {
                var panel = AddPanel();
                player.AddPainter(new ChartPerformer(panel));
                Replay();
                var control = Find<ChartPainterControl>(panel).Single();
                var charts = new Dictionary<string, CurveList>();
                // Each selection changes EldedexConfig.Chart.ChartType, which keys a copy of the
                // curves taken from this one control.
                for (int i = 0; i < control.cbType.Items.Count; i++)
                {
                    control.cbType.SelectedIndex = i;
                    charts["new " + EldedexConfig.Chart.ChartType] = control.ZedGraphControl.GraphPane.CurveList.Clone();
                }
                foreach (var type in new[] { ChartTypes.AveragePressure, ChartTypes.CogPosition, ChartTypes.Weight, ChartTypes.AvgPressureToPsi, ChartTypes.DispersionIndex })
                {
                    // The older chart painter takes its type from the chart settings when assigned.
                    session.Device.SettingsPack.ChartPrefs.ChartType = type;
                    // Each older chart gets its own panel and painter. ReDraw then draws the
                    // player's current frame into the painters.
                    var old = AddPanel();
                    player.AddPainter(new ChartPainter(old, dispatcher));
                    player.ReDraw();
                    charts["old " + type] = Find<ChartPainterControl>(old).Single().ZedGraphControl.GraphPane.CurveList;
                }

                // Six types in the newer chart's box, five in the older chart's settings.
                Assert.Equal(6 + 5, charts.Count);
                // The expected x values are in seconds, 0, 0.04, 0.08, 0.12 and 0.16, compared
                // after rounding to three places.
                var times = Enumerable.Range(0, FramesCount).Select(f => f * 0.04).ToArray();
                // Footprint and SteadyFrames are left out of the time check and get their own
                // checks below.
                foreach (var chart in charts.Where(c => c.Key != "new Footprint" && c.Key != "new SteadyFrames"))
                {
                    Assert.NotEmpty(chart.Value);
                    Assert.All(chart.Value, curve => Assert.Equal(times, Enumerable.Range(0, curve.Points.Count).Select(i => Math.Round(curve.Points[i].X, 3))));
                }
                // The average of the pressed sensels: a peak of 90 among eight of 45.
                var average = charts["new AverageFp"][0].Points;
                // Every frame averages (90 + 8 × 45) / 9 = 50.
                Assert.All(Enumerable.Range(0, average.Count), i => Assert.Equal(50, average[i].Y, 3));
                // The footprint profiles the frame shown: column sums across the plate.
                var columns = charts["new Footprint"].Single(c => c.Points.Count == PlateSize.Width);
                // The last peak is at x 12. Columns 11 and 13 each sum 3 × 45 = 135, and column 12
                // sums 45 + 90 + 45 = 180.
                Assert.Equal(new double[] { 135, 180, 135 }, Enumerable.Range(PeakAt(FramesCount - 1).X - 1, 3).Select(x => columns.Points[x].Y));
                Assert.NotEmpty(charts["new SteadyFrames"]);
            }
            finally
            {
                Config.Set(appConfig);
                EldedexConfig.Chart.ChartType = ChartTypes.AverageFp;
            }
        }

        [Fact]
        public void ReplayFillsHistogramStatisticsAndStatusBarWithTheLastFrame()
        {
            // Soft bars show the share of the plate's sensels in each pressure band.
            session.Device.SettingsPack.HistogramPrefs.IsColorBars = false;
            var histogramPanel = AddPanel();
            var statisticsPanel = AddPanel();
            var olderStatisticsPanel = AddPanel();
            var strip = new StatusStrip();
            form.Controls.Add(strip);
            var histogram = new HistogramPainter(histogramPanel, dispatcher);
            player.AddPainter(histogram);
            player.AddPainter(new StatisticsPlayerPerformer(statisticsPanel));
            player.AddPainter(new StatisticsPainter(olderStatisticsPanel, dispatcher));
            player.AddPainter(new StatusBarPainter(strip));

            Replay();

            var palette = session.Device.GetActivePalette();
            var bars = Find<ZedGraphControl>(histogramPanel).Single().GraphPane.CurveList.Single().Points;
            // Band maps a value to a bar index by splitting the palette's range, from its min to
            // its max, into as many equal bands as there are bars.
            int Band(double value) => (int)((value - palette.MinValue) / ((palette.MaxValue - palette.MinValue) / bars.Count));
            double cells = PlateSize.Width * PlateSize.Height;
            // Each bar is a percentage of the 384 sensels: the single peak gives 1/384 × 100 and
            // the eight neighbours 8/384 × 100. Both assertions hold together only if 90 and 45
            // fall into different bands.
            Assert.Equal(1 / cells * 100, bars[Band(Peak)].Y, 6);
            Assert.Equal(8 / cells * 100, bars[Band(Peak / 2)].Y, 6);

            // Row returns the cell texts of the one grid row whose first cell equals name.
            string[] Row(Panel panel, string name) => Find<DataGridView>(panel).Single().Rows.Cast<DataGridViewRow>()
                .Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => c.Value?.ToString()).ToArray()).Single(r => r[0] == name);
            var fullFrame = session.Data.Selections[0].Name;
            // The older table shows the full frame's maximum, formatted with the N format of the
            // current culture.
            Assert.Contains(((double)Peak).ToString("N"), Row(olderStatisticsPanel, fullFrame));
            // The newer table formats its values with hidden strings; the pressed sensel count is
            // plain.
            Assert.Equal("9", Row(statisticsPanel, fullFrame).Last());

            // The strip must show the last frame: frame number 4 and a relative time of 160 ms.
            var labels = strip.Items.Cast<ToolStripItem>();
            Assert.Contains(labels, l => l.Text.StartsWith("Frame Number") && l.Text.EndsWith(" " + (FramesCount - 1)));
            Assert.Contains(labels, l => l.Text.StartsWith("RelTime") && l.Text.EndsWith("00:00:00.160"));
            // Clicking the Max item of the strip's context menu must add a Max label showing the
            // peak.
            var max = strip.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text.StartsWith("Max"));
            Raise(strip.ContextMenuStrip, "OnItemClicked", new ToolStripItemClickedEventArgs(max));
            Assert.Contains(labels, l => l.Text.StartsWith("Max") && l.Text.EndsWith(" " + Peak));

            // The histogram's menu resets the bar count to 10, raises it and lowers it.
            var menu = new ContextMenuStrip();
            // The private menu builder is invoked by reflection to fill a new, empty menu.
            typeof(HistogramPainter).GetMethod("HChart_ContextMenuBuilder", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(histogram, new object[] { Find<ZedGraphControl>(histogramPanel).Single(), menu, Point.Empty, ZedGraphControl.ContextMenuObjectState.Background });
            var prefs = session.Device.SettingsPack.HistogramPrefs;
            // The count is set to 20 first, so the reset to 10 can be seen.
            prefs.BarsQt = 20;
            foreach (var (text, count) in new[] { ("Set Bars", 10), ("Increase", 11), ("Decrease", 10) })
            {
                // Each item is found by the start of its text and clicked, and the count after
                // each click is checked in order.
                menu.Items.Cast<ToolStripItem>().Single(i => i.Text.StartsWith(text)).PerformClick();
                Assert.Equal(count, prefs.BarsQt);
            }
        }

        [Fact]
        public void TrackBarMovesThePlayerAndCommentsEditTheSession()
        {
            var trackPanel = AddPanel();
            var commentsPanel = AddPanel();
            player.AddPainter(new TrackBarPainter(trackPanel, false, dispatcher, "main"));
            player.AddPainter(new CommentsPainter(commentsPanel, dispatcher, "main"));

            Replay();

            var bar = Find<PainterTrackBarControl>(trackPanel).Single();
            // After replay the bar rests on the last frame, index 4.
            Assert.Equal(FramesCount - 1, bar.trackBar.Value);
            bar.trackBar.Value = 2;
            // The scroll handler is raised as a user's drag would raise it, and the player must
            // follow to frame 2.
            Raise(bar.trackBar, "OnScroll", EventArgs.Empty);
            Assert.Equal(2, player.CurrentPosition);
            Assert.Equal("2", bar.tbCurrentPosition.Text);
            // A typed frame past the end moves the player to the last frame.
            bar.tbCurrentPosition.Text = "80";
            // Return in the position box applies the typed frame. Frame 80 is out of range and
            // ends at 4.
            Raise(bar.tbCurrentPosition, "OnKeyDown", new KeyEventArgs(Keys.Return));
            Assert.Equal(FramesCount - 1, player.CurrentPosition);

            // A track bar with labels takes a single label too.
            new TrackBarWithLabels { Width = 200 }.setLabels(new[] { "0" });

            // Text typed into the comments box must be written through to the session data.
            var comments = Find<CommentsControl>(commentsPanel).Single().txtComments;
            Assert.Equal("recorded", comments.Text);
            comments.Text = "edited";
            Assert.Equal("edited", session.Data.Comments);
        }

        [Fact]
        public void DispatchedTogglePainterActReachesThePlayersExecutor()
        {
            var panel = AddPanel();
            var histogram = new HistogramPainter(panel, dispatcher);
            player.AddPainter(histogram);
            Replay();

            // The toggle must hide the histogram's panel and deactivate the painter. The store
            // records the resulting act, and the test waits for that act.
            dispatcher.Dispatch(new TogglePainterCommand(Painter.HISTOGRAM));
            Pump(() => store.GetState().Codes.Contains(Act.PAINTER_VISIBILITY_CHANGED));

            Assert.False(panel.Visible);
            Assert.False(histogram.IsActive);
            Assert.Contains(Act.PAINTER_VISIBILITY_CHANGED, store.GetState().Codes);
        }

        [Fact]
        public void BatchWhoseReducerFailsKeepsTheStateAndRunsNoCommand()
        {
            var heard = new List<string>();
            // PING and FAIL are dispatched back to back and expected to be reduced as one batch.
            // The reducer's exception then discards both: StateId stays 0 and no PING handler
            // runs.
            store.SubscribeCommand("PING", act => { lock (heard) heard.Add(act.Code); });

            dispatcher.Dispatch("PING");
            dispatcher.Dispatch("FAIL");
            Wait(300);
            Assert.Equal(0, store.GetState().StateId);
            Assert.Empty(heard);

            // A later PING alone is reduced, so StateId becomes 1 and its handler runs exactly
            // once.
            dispatcher.Dispatch("PING");
            Pump(() => store.GetState().StateId == 1);
            Wait(100);
            Assert.Equal(new[] { "PING" }, store.GetState().Codes);
            Assert.Equal(new[] { "PING" }, heard);
        }

        [Fact]
        public void EachRecordingStoppedWhileTheCameraDeliversLeavesAVideoWithFrames()
        {
            // An in-memory key-value store is registered before the video painter is created.
            Ioc.Container.RegisterInstance<IKeyValueStorage>(new HostSettings());
            var painter = new VideoPainter(AddPanel());
            ((IActExecutorSubscriber)dispatcher).Subscribe(painter);
            player.AddPainter(painter);
            Replay();

            // AVI files already in the temp folder are excluded from the comparison below.
            var earlier = Directory.GetFiles(Config.Folder.Temp, "*.avi");
            var videos = new List<string>();
            // There are sixty start–stop cycles. Each waits for a new PathToVideo, records for 150
            // ms and stops.
            for (int i = 0; i < 60; i++)
            {
                dispatcher.Dispatch(Act.RECORDING_STARTED);
                Pump(() => session.PathToVideo != videos.LastOrDefault());
                videos.Add(session.PathToVideo);
                Wait(150);
                dispatcher.Dispatch(Command.STOP_PLAYER);
            }
            // This waits until all sixty stops have been reduced by the store.
            Pump(() => store.GetState().Codes.Count(c => c == Command.STOP_PLAYER) == 60);
            // Frames the stand-in camera grabbed before the last stop arrive meanwhile.
            Wait(200);

            // A frame that comes after a stop is dropped: it neither starts a further video nor
            // reaches the closed one (which would end the camera's thread).
            Assert.Equal(videos.OrderBy(v => v), Directory.GetFiles(Config.Folder.Temp, "*.avi").Except(earlier).OrderBy(v => v));
            // Every video must hold at least one frame.
            Assert.All(videos, v => Assert.True(new AviFile.AviManager(v, true).GetVideoStream().CountFrames >= 1));
            videos.ForEach(File.Delete);

            // A painter disposed while it records closes its file.
            dispatcher.Dispatch(Act.RECORDING_STARTED);
            Pump(() => session.PathToVideo != videos.Last());
            Wait(150);
            painter.Dispose();
            // Opening with FileShare.None throws while any other handle to the file is open, so
            // success shows that Dispose closed it.
            using (new FileStream(session.PathToVideo, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
            File.Delete(session.PathToVideo);
        }

        private static Bitmap Snapshot(Control control)
        {
            // DrawToBitmap renders the control at its current size into the new bitmap.
            var bitmap = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
            return bitmap;
        }

        /// <summary>
        /// Colours count as near when the R, G and B differences total less than 24.
        /// </summary>
        private static bool Near(Color a, Color b) => Math.Abs(a.R - b.R) + Math.Abs(a.G - b.G) + Math.Abs(a.B - b.B) < 24;

        /// <summary>
        /// Collects the distinct ARGB values inside area, with the area clipped to the image
        /// bounds.
        /// </summary>
        private static HashSet<int> Colours(Bitmap image, Rectangle area)
        {
            var colours = new HashSet<int>();
            for (int y = Math.Max(0, area.Top); y < Math.Min(image.Height, area.Bottom); y++)
                for (int x = Math.Max(0, area.Left); x < Math.Min(image.Width, area.Right); x++)
                    colours.Add(image.GetPixel(x, y).ToArgb());
            return colours;
        }

        /// <summary>
        /// Raises a control's event as the user's input would.
        /// </summary>
        private static void Raise(Control control, string onEvent, EventArgs args)
        {
            // Finds the non-public On… method by its name and argument type, then calls it with
            // args.
            control.GetType().GetMethod(onEvent, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { args.GetType() }, null)
                .Invoke(control, new object[] { args });
        }

        /// <summary>
        /// StateId counts the reduced acts, and Codes lists their codes in order.
        /// </summary>
        private sealed class HostState : IState
        {
            public int StateId { get; set; }
            public List<string> Codes { get; set; } = new List<string>();
        }

        private sealed class HostReducer : IReducer<HostState>
        {
            public HostState GetInitial() => new HostState();

            /// <summary>
            /// Each act builds a new state with StateId one higher and its code appended. An act
            /// coded FAIL throws instead.
            /// </summary>
            public HostState Reduce(HostState state, IAct act)
            {
                if (act.Code == "FAIL")
                    throw new InvalidOperationException("reducer fault");
                return new HostState { StateId = state.StateId + 1, Codes = state.Codes.Concat(new[] { act.Code }).ToList() };
            }
        }

        /// <summary>
        /// The host's settings store, kept in memory.
        /// </summary>
        private sealed class HostSettings : IKeyValueStorage
        {
            /// <summary>
            /// Values are kept as strings. Typed getters parse them and fall back to the default;
            /// Point and Size are unsupported, and Save does nothing.
            /// </summary>
            private readonly Dictionary<string, string> values = new Dictionary<string, string>();

            public string Get(string name) => Get(name, null);
            public string Get(string name, string defaultValue) => values.TryGetValue(name, out var v) ? v : defaultValue;
            public void Set(string name, string value) => values[name] = value;
            public int Get(string name, int defaultValue) => int.TryParse(Get(name), out var v) ? v : defaultValue;
            public void Set(string name, int value) => Set(name, value.ToString());
            public bool Get(string name, bool defaultValue) => bool.TryParse(Get(name), out var v) ? v : defaultValue;
            public void Set(string name, bool value) => Set(name, value.ToString());
            public Point Get(string name, Point defaultValue) => throw new NotSupportedException();
            public void Set(string name, Point value) => throw new NotSupportedException();
            public Size Get(string name, Size defaultValue) => throw new NotSupportedException();
            public void Set(string name, Size value) => throw new NotSupportedException();
            public void Save() { }
        }

        private sealed class RecordingLogger : ILogger
        {
            /// <summary>
            /// Writes to Records are locked, because log calls may come from threads other than the
            /// test's.
            /// </summary>
            public readonly List<string> Records = new List<string>();

            public void Log(ILogRecord record)
            {
                lock (Records)
                    Records.Add(record.Severity + " " + record.Message + " " + record.Exception);
            }
        }
    }
}
