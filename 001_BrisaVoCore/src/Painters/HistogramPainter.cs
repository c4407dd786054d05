/*
 * Draws a bar histogram with ZedGraph of one session frame's values, counting only points in the
 * session's active mask, with bar count, colour mode and autoscaling read from the device's
 * histogram preferences. The constructor builds the chart hidden, and Assign must run before Draw
 * because it caches the device, the preferences, the active palette's value range and the frame
 * capacity. Draw then runs PrepareData, which fills the bin counts, points and colours, and
 * DrawHChart, which turns them into a bar curve and sets up the axes. The key handler and the
 * context menu only change the preferences' bar count, so a change appears on the next Draw.
 */
using BrisaVo.SDK.Devices;
namespace BrisaVo.Core.Painters
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Acts;
    using Devices;
    using Extensions;
    using Forms;
    using BrisaVo.SDK;
    using BrisaVo.SDK.Models;
    using BrisaVo.SDK.Serialization;
    using SessionPlayers;
    using State;
    using Visualization;
    using ZedGraph;
    using BrisaVo.SDK.Extensions;

    [SerializationVersion(1)]
    [SerializationGuid("F642306E-143A-4f94-B2F8-5097D50C65F1")]
    internal class HistogramPainter : BasePainter, IPainter, IWindowdPainter
    {
        /// <summary>
        /// Receives the command that opens the settings grid from the context menu.
        /// </summary>
        private readonly IDispatcher _dispatcher;
        private readonly ZedGraphControl _hChart;
        /// <summary>
        /// Palette of the assigned device: gives both the X range of the chart and the colour of
        /// each bar.
        /// </summary>
        private ColorPalette _cpPalette;
        private double _dChartMinX;
        private double _dChartMaxX;
        private int _iFrameCapacity;
        /// <summary>
        /// One count per bar of the last frame drawn; its length is the bar count the colour array
        /// and point list were built for.
        /// </summary>
        private int[] _aiUAcumulated;
        private IPointList _ipList;
        private Color[] _baColors;
        private double _dBarWidth;
        /// <summary>
        /// Count of masked points that fell inside some bar on the last frame; scales the
        /// right-hand axis.
        /// </summary>
        private int _iMaxPoints;
        private HistogramPreferences _HistogramPrefs;
        private IEldedexDevice _device;

        public HistogramPainter(Control control, IDispatcher dispatcher): base(control)
        {
            _dispatcher = dispatcher;
            // Both zoom buttons are set to none, so mouse zooming cannot move the axis range that
            // DrawHChart sets.
            _hChart = new ZedGraphControl
            {
                Cursor = Cursors.Default,
                ZoomButtons = MouseButtons.None,
                ZoomButtons2 = MouseButtons.None
            };
            ContentPanel.Controls.Add(_hChart);
            _hChart.Dock = DockStyle.Fill;
            var pane = _hChart.GraphPane;
            pane.XAxis.Title.Text = "";
            pane.YAxis.Title.IsVisible = false;
            pane.Y2Axis.Title.IsVisible = false;
            _hChart.ContextMenuBuilder += HChart_ContextMenuBuilder;
            _hChart.KeyDown += (s, e) => HChart_KeyDown(s, e);

            // Stays hidden until Assign has a session to draw from.
            _hChart.Hide();
        }

        /// <summary>
        /// Caches what PrepareData and DrawHChart need; the formula pack is not used here.
        /// </summary>
        public void Assign(ISessionPlayer player, Formula.IFormulaArchivePack frmuls)
        {
            base.Assign(player);
            _device = Session.Device;
            _HistogramPrefs = _device.SettingsPack.HistogramPrefs;
            _cpPalette = _device.GetActivePalette();
            // The histogram covers the palette's value range, so values outside it are never
            // counted.
            _dChartMinX = _cpPalette.MinValue;
            _dChartMaxX = _cpPalette.MaxValue;
            _iFrameCapacity = Session.FrameSize.Capacity();
            _hChart.Show();
        }

        /// <summary>
        ///     Окно объекта отрисовки.
        /// </summary>
        public Control Window{ get { return ParentControl; } }

        /// <summary>
        ///     Имя объекта отрисовки.
        /// </summary>
        public string Name{ get { return Painter.HISTOGRAM; } }

        private void PrepareData(IDataFrame dataFrame)
        {
            var graphPane = _hChart.GraphPane;

            int binsN = _HistogramPrefs.BarsQt;

            graphPane.Title.Text = _HistogramPrefs.IsColorBars ? "Color bars" : "Soft bars";

            graphPane.YAxis.IsVisible = !_HistogramPrefs.IsColorBars;
            graphPane.Y2Axis.IsVisible = !_HistogramPrefs.IsColorBars;

            // The arrays are rebuilt, and stale curves dropped, only on the first frame or when
            // the bar count has changed since the last frame.
            bool differentFrames = (_aiUAcumulated == null ||
                                    (binsN != _aiUAcumulated.Length));
            if (differentFrames)
            {
                _aiUAcumulated = new int[binsN];
                _baColors = _HistogramPrefs.BarForZeros ? new Color[binsN] : new Color[binsN + 1];
                _hChart?.GraphPane.CurveList.Clear();
            }

            // The counts array is reused across frames, so it has to be zeroed before counting.
            Array.Clear(_aiUAcumulated, 0, _aiUAcumulated.Length);

            double dataScaleCoeffitient = dataFrame.Scale;
            // Width of one bin in scaled units; for example, range 0..100 with 10 bars gives 10.
            double binSize = (_dChartMaxX - _dChartMinX)/_HistogramPrefs.BarsQt;

            FrameMask activeMask = Utils.getActiveMask(Session);
            int acumulatedInArray = 0;

            dataFrame.ForAll((
                                 value,
                                 point) =>
                             {
                                 // Points outside the active mask are skipped entirely.
                                 if (activeMask.Get(point))
                                 {
                                     double convertedValue = value*dataScaleCoeffitient;
                                     double deltaValue = convertedValue - _dChartMinX;
                                     // Bin of a value: with min 0, bin size 10 and scaled value
                                     // 25, floor(25/10) is bin 2. A value below min gives a
                                     // negative bin, and a value equal to max gives bin BarsQt;
                                     // both fail the range test and are not counted.
                                     int binC = (int) Math.Floor(deltaValue/binSize);
                                     if ((0 <= binC) && (binC < _aiUAcumulated.Length))
                                     {
                                         ++_aiUAcumulated[binC];
                                         ++acumulatedInArray;
                                     }
                                 }
                             });

            var pointList = new PointPairList();

            _dBarWidth = (_dChartMaxX - _dChartMinX)/_aiUAcumulated.Length;
            for (int i = 0; i < _aiUAcumulated.Length; i++)
            {
                // Bars sit at bin centres: bin 2 of width 10 from min 0 is at 25.
                double valueX = _dChartMinX + (i + 1/2.0)*_dBarWidth;
                // In soft mode a bar's height is its share of the whole frame capacity in percent,
                // not of the counted points: 30 points in a frame of capacity 1000 give 3. In
                // colour mode every bar is 100 high, so only its colour carries meaning.
                double valueY = (!_HistogramPrefs.IsColorBars) ? ((double) _aiUAcumulated[i]/_iFrameCapacity)*100 : 100;
                // The bin index goes into Z, which the GradientByZ fill in DrawHChart uses to
                // choose the bar's colour.
                pointList.Add(new PointPair(valueX, valueY, i));

                // Each bar's colour is the palette colour at its bin's centre value.
                _baColors[i] = Color.FromArgb(_cpPalette.getArgbColor((i + 0.5)*(_dChartMaxX - _dChartMinX)/_aiUAcumulated.Length));
            }

            _ipList = pointList;
            _iMaxPoints = acumulatedInArray;
        }

        /// <summary>
        /// Each call rebuilds the whole chart from the frame, so preference changes take effect
        /// here.
        /// </summary>
        public void Draw(int frameNumber)
        {
            IDataFrame frame = Session.GetFrame(frameNumber);
            PrepareData(frame);
            DrawHChart(frame);
            _hChart.Invalidate();
        }

        public void Disable()
        {
        }

        public void Enable()
        {
        }

        private void HChart_KeyDown(
            object sender,
            KeyEventArgs keyEvents)
        {
            // Only Ctrl+0, Ctrl+minus and Ctrl+plus are handled; other keys and modifier
            // combinations do nothing.
            bool isCtrl = (keyEvents.Modifiers == Keys.Control);
            if (isCtrl)
            {
                bool isKeyZero = (keyEvents.KeyCode == Keys.D0);
                if (isKeyZero)
                {
                    DoKeyZero();
                }
                else
                {
                    if (keyEvents.KeyCode == Keys.OemMinus)
                    {
                        DoKeyOemMinus();
                    }
                    else
                    {
                        if (keyEvents.KeyCode == Keys.Oemplus)
                        {
                            DoKeyOemPlus();
                        }
                    }
                }
            }
        }

        private void HChart_ContextMenuBuilder(
            ZedGraphControl control,
            ContextMenuStrip menuStrip,
            Point mousePt,
            ZedGraphControl.ContextMenuObjectState objState)
        {
            // With Ctrl held, the menu is not rebuilt and a Ctrl+C keystroke is sent instead.
            var isCtrl = (Control.ModifierKeys & Keys.Control) == Keys.Control;
            if (isCtrl)
            {
                SendKeys.Send("^C");
            }
            else
            {
                // Drops ZedGraph's built-in items so that only the four entries below show.
                menuStrip.Items.Clear();

                menuStrip.Items.Add(new ToolStripMenuItem("Settings", null, ShowSessionPropertyGridMenuItem_Click));

                var item = new ToolStripMenuItem("Set Bars qt to default: 10")
                {
                    ShortcutKeyDisplayString = "Ctrl+0"
                };
                item.Click += ResetToDefaultMenuItem_Click;
                menuStrip.Items.Add(item);

                item = new ToolStripMenuItem("Increase Bars qt by 1")
                {
                    ShortcutKeyDisplayString = "Ctrl+=-"
                };
                item.Click += IncreaseBarsQtMenuItem_Click;
                menuStrip.Items.Add(item);

                item = new ToolStripMenuItem("Decrease Bars qt by 1")
                {
                    ShortcutKeyDisplayString = "Ctrl+-"
                };
                item.Click += DecreaseBarsQtMenuItem_Click;
                menuStrip.Items.Add(item);
            }
        }

        private void ShowSessionPropertyGrid()
        {
            // The grid edits the histogram preferences of whichever device it is given.
            var args = new Forms.SessionPropertyGrid.SessionPropertyGridArgs
            {
                GetModel = (device) => device.SettingsPack.HistogramPrefs,
                Player = Player
            };
            _dispatcher.Dispatch(Command.ShowSessionPropertyGrid(args));
        }
          
        private void DrawHChart(IDataFrame frame)
        {
            GraphPane hgPane = _hChart.GraphPane;
            hgPane.CurveList.Clear();
            BarItem hgBar = hgPane.AddBar("", _ipList, Color.Blue);

            // The gradient is given two stops even when only one colour exists.
            hgBar.Bar.Fill = new Fill((_baColors.Length > 1) ? _baColors : (new[] { _baColors[0], _baColors[0] }))
            {
                // With the range 0..bar count and Z set to the bin index, each bar gets the colour
                // built for it in PrepareData.
                Type = FillType.GradientByZ,
                SecondaryValueGradientColor = Color.Empty,
                RangeMin = 0,
                RangeMax = _aiUAcumulated.Length
            };

            _hChart.AxisChange();

            hgPane.Chart.Fill = new Fill(Color.White, Color.FromArgb(220, 220, 255), 45.0f);
            hgPane.Fill = new Fill(Color.White, Color.White);
            hgPane.Legend.IsVisible = false;
            // The bar cluster width in X-axis units comes from the single bar width computed in
            // PrepareData.
            hgPane.BarSettings.ClusterScaleWidth = _dBarWidth*2;
            hgPane.XAxis.Scale.Min = _dChartMinX;
            hgPane.XAxis.Scale.Max = _dChartMaxX;

            // At least two steps are kept, so a single bar over 0..100 still gets a major step of
            // 50.
            hgPane.XAxis.Scale.MajorStep = (_dChartMaxX - _dChartMinX)/Math.Max(2, _aiUAcumulated.Length);
            hgPane.XAxis.Scale.MinorStep = hgPane.XAxis.Scale.MajorStep/2;

            hgPane.XAxis.Scale.BaseTic = _dChartMinX;
            hgPane.BarSettings.Type = BarType.Cluster;

            hgPane.Border.IsVisible = false;

            hgPane.XAxis.Scale.Format = "G3";
            hgPane.YAxis.Scale.Format = "G3";
            hgPane.Y2Axis.Scale.Format = "P0";
            // Autoscale applies only in soft mode; colour mode and unscaled soft mode both fix the
            // Y maximum at 100.
            bool isAuto = !_HistogramPrefs.IsColorBars && _HistogramPrefs.NeedAutoscale;
            if (isAuto)
                 hgPane.YAxis.Scale.MaxAuto = true;
            else hgPane.YAxis.Scale.Max = 100;
            // The axis is recomputed before the line below reads YAxis.Scale.Max, so the
            // autoscaled maximum is used.
            hgPane.AxisChange();
            hgPane.Y2Axis.Scale.MagAuto = false;
            // The right axis maximum follows the left one: 500 counted points with a Y maximum of
            // 100 give 500, and a Y maximum of 50 gives 250.
            hgPane.Y2Axis.Scale.Max = _iMaxPoints*hgPane.YAxis.Scale.Max/100;
            hgPane.XAxis.Title.Text = $"Force values, {frame.Units}";
        }

        private void DoKeyZero()
        {
            // Together with the two methods below, this keeps the bar count between 1 and 100.
            _HistogramPrefs.BarsQt = 10;
        }

        private void DoKeyOemPlus()
        {
            if (_HistogramPrefs.BarsQt < 100)
            {
                _HistogramPrefs.BarsQt++;
            }
        }

        private void DoKeyOemMinus()
        {
            if (_HistogramPrefs.BarsQt > 1)
            {
                _HistogramPrefs.BarsQt--;
            }
        }

        public void Dispose()
        {
            _hChart?.Dispose();
            // Window is the parent control, so disposing the painter also disposes its host.
            Window?.Dispose();
        }

        private void ShowSessionPropertyGridMenuItem_Click(
            object sender,
            EventArgs eventArgs)
        {
            ShowSessionPropertyGrid();
        }

        private void IncreaseBarsQtMenuItem_Click(
            object sender,
            EventArgs eventArgs)
        {
            DoKeyOemPlus();
        }

        private void DecreaseBarsQtMenuItem_Click(
            object sender,
            EventArgs eventArgs)
        {
            DoKeyOemMinus();
        }

        private void ResetToDefaultMenuItem_Click(
            object sender,
            EventArgs eventArgs)
        {
            DoKeyZero();
        }
    }
}
