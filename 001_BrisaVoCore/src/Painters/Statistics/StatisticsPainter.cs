/*
 * Builds a statistics table over the frames recorded within the status bar preferences' StatTime
 * seconds before the drawn frame, with one row for each active selection and a final "All" row.
 * Draw runs SetFrames, which picks the frames and stores the newest in the frame field, then
 * Analysis, then turns the collected rows into a string DataTable for the painter control. Each
 * active selection gets min, max, average, total force and contact area from GetResult, and the
 * union of the active selections gets its force as a percentage of Selections[0]'s force. The
 * per-call results statisticsValues, statisticsLastValues and contactAreaInfo are fields that each
 * helper overwrites, so the order of steps matters. Assign must run first, since every step reads
 * the session data, the device settings and the preferences it caches.
 */
using BrisaVo.Core.Visualization;
using BrisaVo.SDK.Devices;
namespace BrisaVo.Core.Painters.Statistics
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using BrisaVo.Core.Acts;
    using BrisaVo.Core.Devices;
    using BrisaVo.Core.Masks;
    using BrisaVo.Core.Models;
    using BrisaVo.Core.SessionPlayers;
    using BrisaVo.Core.State;
    using BrisaVo.SDK.Extensions;
    using BrisaVo.SDK.Models;
    using BrisaVo.SDK.Tools;
    using BrisaVo.Core.Sessions;
    using BrisaVo.Core.Extensions;

    /// <summary>
    /// Represents statystics
    /// </summary>
    internal class StatisticsPainter: IPainter, IActExecutor
    {
        #region Constraints

        /// <summary>
        /// Represents a UI control that used to show statistics.
        /// </summary>
        private readonly Control control;

        /// <summary>
        /// Represents a control that shows the statistics table.
        /// </summary>
        private StatisticsPainterControl painterControl;

        /// <summary>
        /// Represents a values statistic of given frames.
        /// </summary>
        private SenselStat statisticsValues;

        /// <summary>
        /// Represents a values statistic of last frame.
        /// </summary>
        private SenselStat statisticsLastValues;

        /// <summary>
        /// Represents a values settings of player.
        /// </summary>
        private SessionPlayerSettings playerSettings;

        /// <summary>
        /// Represents a values value settings of player.
        /// </summary>
        private StatusBarPreferences statusBarPreferences;

        /// <summary>
        /// Represents a values Area info of area.
        /// </summary>
        private ContactAreaInfo contactAreaInfo;

        /// <summary>
        /// Represents a timestamp of last frame.
        /// </summary>
        private DateTime timeStampLastFrame;

        /// <summary>
        /// Represents a timestamp of first frame.
        /// </summary>
        private DateTime timeStampFirstFrame;

        /// <summary>
        /// Represents a list of statistic items.
        /// </summary>
        private List<StatisticItems> Items;

        /// <summary>
        /// Represents a index of last frame.
        /// </summary>
        private int frameIndex;

        /// <summary>
        /// Represents a index of first frame.
        /// </summary>
        private int firstFrameIndex;

        /// <summary>
        /// Represents a session player.
        /// </summary>
        private ISessionPlayer sessionPlayer;

        /// <summary>
        /// Represents a data of session.
        /// </summary>
        private ISessionData sessionData;

        /// <summary>
        /// Represents a device.
        /// </summary>
        private IEldedexDevice device;

        /// <summary>
        /// Represents a frame.
        /// </summary>
        private IDataFrame frame;

        /// <summary>
        /// Represents a eldedex dispatcher.
        /// </summary>
        private readonly IDispatcher dispatcher;

        #endregion Constraints

        #region Constructor

        /// <summary>
        /// Initialize a new instance StatisticsPainter class.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="dispatcher">The dispatcher.</param>
        public StatisticsPainter(
            Control control,
            IDispatcher dispatcher)
        {
            // The table control fills the host control and is shown at once.
            this.control = control;
            this.dispatcher = dispatcher;
            this.painterControl = new StatisticsPainterControl()
            {
                Visible = true
            };
            this.painterControl.Dock = DockStyle.Fill;
            this.painterControl.Show();
            control.Controls.Add(painterControl);
            // If the host is already hidden, Hide keeps it hidden through Window.
            if (!control.Visible)
            {
                this.Hide();
            }
        }

        #endregion Constructors

        #region IWindowedPainter<IDataFrame>

        /// <summary>
        ///     Gets a value indicating whether the painter is active.
        /// </summary>
        public bool IsActive => Window == null || Window.Visible;

        /// <summary>
        ///     Gets the window.
        /// </summary>
        public Control Window => this.control;

        /// <summary>
        ///     Gets the name.
        /// </summary>
        public string Name => Painter.STATISTICS;

        #endregion IWindowedPainter<IDataFrame>

        #region Overrides

        /// <summary>
        /// The player settings and status bar preferences are set only when the session has a
        /// device; the formula pack is not used.
        /// </summary>
        public void Assign(ISessionPlayer player, Formula.IFormulaArchivePack frmuls)
        {
            this.sessionPlayer = player;
            this.sessionData = player.GetSession().Data;
            this.device = this.sessionPlayer.GetSession().Device;
            if (device != null)
            {
                playerSettings = device.SettingsPack.PlayerSettings;
                statusBarPreferences = device.SettingsPack.StatusBarPreferences;
            }
        }

        public void Disable(){}

        public void Enable(){}

        #endregion Overrides

        #region Implementation of IDisposable
        public void Dispose()
        {
            this.painterControl.Dispose();
        }
        #endregion Implementation of IDisposable

        #region Implementation of IActExecutor

        public void Draw(int frameIndex)
        {
            this.WorkLogic(frameIndex);
        }

        public void Show()
        {
            this.Window.Show();
        }

        public void Hide()
        {
            this.Window.Hide();
        }

        /// <summary>
        /// This painter handles no acts; it only returns a task that is already complete.
        /// </summary>
        public Task Execute(
            IAct act)
        {
            Task task = Task.FromResult(0);
            return (task);
        }

        #endregion Implementation of IActExecutor

        #region Logic
        /// <summary>
        /// Items is recreated on every draw, so rows never carry over from the previous frame.
        /// SetFrames runs outside the try, so its exceptions are not logged here.
        /// </summary>
        private void WorkLogic(int currentFrameIndex)
        {
            // set frames for stat analysis
            IDataFrame[] frames = this.SetFrames(currentFrameIndex);

            // instance of items list
            this.Items = new List<StatisticItems>();

            // run stat analisys
            try
            {
                // get values
                this.Analysis(frames);

                // convert
                DataTable converted = ToDataTable(Items);

                // update controls
                this.painterControl.UpdateControls(sessionPlayer, converted);
            }
            catch (Exception e)
            {
                // Only the exception's Source is logged, and the table is not updated.
                Logger.Error(e.Source);
            }
        }

        /// <summary>
        /// Each item's parameters are matched to columns by key name, and every value is stored as
        /// text.
        /// </summary>
        private DataTable ToDataTable(List<StatisticItems> Items)
        {
            DataTable dataTable = this.SetTable();
            foreach (StatisticItems E in Items)
            {
                DataRow dataRow = dataTable.NewRow();
                foreach (var keyValuePair in E.GetParameters())
                {
                    dataRow[keyValuePair.Key.ToString()] = keyValuePair.Value.ToString();
                }
                dataTable.Rows.Add(dataRow);
            }

            // return
            return (dataTable);
        }

        /// <summary>
        /// The column set is taken from an empty StatisticItems, so it always matches the
        /// parameters the items produce.
        /// </summary>
        private DataTable SetTable()
        {
            DataTable dataTable = new DataTable();
            foreach (string property in new StatisticItems().GetColumnsNames())
            {
                dataTable.Columns.Add(new DataColumn(property, typeof(string)));
            }
            return (dataTable);
        }

        private void Analysis(IDataFrame[] frames)
        {
            // PerentMask holds one selection at a time, while logMask collects the union of all
            // active selections for the final "All" row.
            FrameMask PerentMask = new FrameMask(sessionData.FrameSize);
            FrameMask logMask = new FrameMask(sessionData.FrameSize);
            bool anySelectionActive = false;

            // for main loop
            foreach (DrawnMask selection in sessionData.Selections)
            {
                if (selection.Active)
                {
                    // performuj wszystkie maski
                    logMask = this.DrawPerentMask(selection, logMask);

                    // reset mask for next loop
                    PerentMask = new FrameMask(sessionData.FrameSize);
                    // Copies the selection into a fresh full-frame mask so that it can carry its
                    // own name without renaming the selection itself.
                    for (int y = 0; y < selection.Height; y++)
                    {
                        for (int x = 0; x < selection.Width; x++)
                        {
                            if (selection.Get(x, y))
                            {
                                PerentMask.Set(x, y, true);
                            }
                        }
                    }
                    anySelectionActive = true;

                    // set name
                    PerentMask.SetName(selection.Name);

                    // set an analysis of given frames
                    this.GetResult(PerentMask, frames);
                }
            }

            // sprawdź, czy jakakolwiek maska użyta (daj tyle masek ile chcesz) inaczej użyj pierwszej
            if (!anySelectionActive)
            {
                // When no selection is active, Selections[0] itself is analysed and renamed; this
                // path needs at least one selection.
                PerentMask = sessionData.Selections[0];

                // set name
                PerentMask.SetName(sessionData.Selections[0].Name);

                // set an analysis of given frames
                this.GetResult(PerentMask, frames);
            }

            // set a summary info of all active masks
            logMask.SetName("All");
            // With no active selection, logMask is still empty here, so the "All" row covers no
            // points.
            this.Analysis(logMask, frames);
        }

        /// <summary>
        /// ORs the drawn selection into the given mask in place and returns that same mask.
        /// </summary>
        private FrameMask DrawPerentMask(
            DrawnMask drawn,
            FrameMask mask)
        {
            for (int y = 0; y < drawn.Height; y++)
            {
                for (int x = 0; x < drawn.Width; x++)
                {
                    mask.Set(x, y, (drawn.Get(x, y) || mask.Get(x, y)));
                }
            }
            return mask;
        }

        /// <summary>
        /// Dostarcz obliczone wartości z zaznaczonego obszaru maski.
        /// </summary>
        /// <param name="mask">Maska obliczeń.</param>
        /// <param name="frames">Klatki obliczeń.</param>
        private void Analysis(
            FrameMask mask,
            IDataFrame[] frames)
        {
            // With x and y both 0, the last-frame probe below runs for cell (0,0) whenever the
            // newest frame has at least one row and one column.
            int x = 0, y = 0;
            double totalForceAllFrames = 0;
            // The reference force of Selections[0] is the base for the percentage.
            double referenceForce = 0;

            statisticsValues = this.Analysis(mask, false, frames);
            contactAreaInfo = this.GetLoadingDistribution(mask);

            if ((x >= 0) && (y >= 0) && (x < frame.Width) && (y < frame.Height))
            {
                FrameMask lastFrameMask = new FrameMask(frame.Size);
                lastFrameMask.Set(x, y, true);
                statisticsLastValues = this.Analysis(lastFrameMask, true, frames);

            }

            // analysis
            if (statisticsValues == null)
            {
                statisticsValues = new SenselStat();
            }
            if (contactAreaInfo != null)
            {
                // The union's force is computed before GetTotalMaskForce, because that call
                // overwrites statisticsValues and contactAreaInfo.
                totalForceAllFrames = statisticsValues.Average * this.contactAreaInfo.Area;
                referenceForce = this.GetTotalMaskForce(frames);
            }
            // Worked example: a union average of 2 over an area of 50 gives 100; against a
            // Selections[0] force of 200 the result is 50%. A zero reference gives 0% instead of
            // dividing.
            double result = referenceForce != 0 ? ((totalForceAllFrames / referenceForce) * 100) : 0;

            // The percentage takes the same argument slot that GetResult fills with the minimum,
            // and the other slots stay empty.
            StatisticItems Item = new StatisticItems(
                mask.GetName(),
                result.ToString("N") + "%",
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty
            );

            this.Items.Add(Item);
        }

        /// <summary>
        /// Reference force: the average value of Selections[0] times its contact area, or 0 when
        /// there is no area info.
        /// </summary>
        private double GetTotalMaskForce(IDataFrame[] frames)
        {
            double result = 0;
            FrameMask parentMask = sessionData.Selections[0];
            statisticsValues = this.Analysis(parentMask, false, frames);
            contactAreaInfo = this.GetLoadingDistribution(parentMask);
            if (contactAreaInfo != null)
            {
                result = (statisticsValues.Average * contactAreaInfo.Area);
            }
            return result;
        }

        /// <summary>
        /// Builds one table row for the mask. Its total force is the average value times the
        /// contact area, and all numbers use the "N" format.
        /// </summary>
        private void GetResult(FrameMask mask, IDataFrame[] frames)
        {
            double minValue;
            int x = 0,
                y = 0;
            string maxLastRes = string.Empty;
            string minLastRes = string.Empty;
            string maxRes = string.Empty;
            string minRes = string.Empty;
            string aveRage = string.Empty;
            string totalForceText = string.Empty;
            string contactAreaText = string.Empty;
            string innerPressureArea = string.Empty;

            statisticsValues = this.Analysis(mask, false, frames);
            contactAreaInfo = this.GetLoadingDistribution(mask);

            // The last-frame statistics cover only cell (0,0) of the newest frame.
            if ((x >= 0) && (y >= 0) && (x < frame.Width) && (y < frame.Height))
            {
                FrameMask lastFrameMask = new FrameMask(frame.Size);
                lastFrameMask.Set(x, y, true);
                statisticsLastValues = this.Analysis(lastFrameMask, true, frames);
            }

            if (statisticsValues == null)
            {
                statisticsValues = new SenselStat();
            }
            minValue = statisticsValues.Min;
            minRes = minValue.ToString("N");

            minValue = statisticsValues.Max;
            maxRes = minValue.ToString("N");

            minValue = statisticsValues.Average;
            aveRage = minValue.ToString("N");

            if (contactAreaInfo != null)
            {
                minValue = statisticsValues.Average * this.contactAreaInfo.Area;
                totalForceText = minValue.ToString("N");

                // Square is a fraction, so 0.25 shows as 25.00, followed by the area, for example
                // "25.00% on 12.50mm²" when MeasurementUnits is set.
                minValue = this.contactAreaInfo.Square * 100;
                string squarePercent = minValue.ToString("N2");
                minValue = this.contactAreaInfo.Area;
                contactAreaText = squarePercent + "%" + " on " + minValue.ToString("N") + (playerSettings.MeasurementUnits ? "mm²" : "″²");

                innerPressureArea = contactAreaInfo.PressedSensels.ToString();
            }

            // statisticsLastValues is a field, so when the probe above is skipped it still holds
            // the value from an earlier call.
            if (statisticsLastValues != null)
            {
                minValue = statisticsLastValues.Max;
                maxLastRes = minValue.ToString("N");

                minValue = statisticsLastValues.Min;
                minLastRes = minValue.ToString("N");
            }

            var item = new StatisticItems(
                mask.GetName(),
                minRes,
                maxRes,
                aveRage,
                maxLastRes,
                minLastRes,
                totalForceText,
                contactAreaText,
                innerPressureArea
            );
            this.Items.Add(item);
        }

        /// <summary>
        /// Picks the frames whose timestamps are less than StatTime seconds older than the current
        /// frame.
        /// </summary>
        private IDataFrame[] SetFrames(int currentFrameIndex)
        {
            ISessionData data = sessionData;

            timeStampLastFrame = data.GetFrameInfo(currentFrameIndex).TimeStamp;
            this.frameIndex = currentFrameIndex;
            timeStampFirstFrame = data.GetFrameInfo(0).TimeStamp;

            var expandedPeriod = statusBarPreferences.StatTime;

            // seek first frame
            int i = currentFrameIndex;
            // Walks back from the current frame until a frame is StatTime seconds or more older.
            // Example: StatTime 2, frames at 0, 1, 2 and 3 s, current index 3: indexes 3 and 2
            // pass, index 1 differs by exactly 2 and stops, and ++i gives 2, so frames 2..3 are
            // used.
            while ((i >= 0) && ((timeStampLastFrame.Subtract(data.GetFrameInfo(i).TimeStamp).TotalSeconds) < expandedPeriod))
                --i;
            ++i;

            // form a new array on frames
            IDataFrame[] frames = new IDataFrame[currentFrameIndex - i + 1];
            for (int j = 0; j < frames.Length; ++j)
                frames[j] = data.GetFrame(i + j);

            // set last frame which was used for stat analyze
            this.frame = frames[frames.Length - 1];

            firstFrameIndex = frameIndex;

            return frames;
        }

        /// <summary>
        /// Feeds each selected point of the mask, with all window frames, into one running
        /// SenselStat. When lastFrameOnly is set, a point is used only if its newest-frame value
        /// passes IsAnalogWell, unless the window is empty.
        /// </summary>
        private SenselStat Analysis(
            FrameMask mask,
            bool lastFrameOnly,
            IDataFrame[] frames)
        {
            // stat all frames analysis
            SenselStat result = new SenselStat();
            mask.ForAll(
                (selected,
                 point) =>
                {
                    if (selected && (!lastFrameOnly || ((frames.Length == 0) ||
                                                        WellValue.IsAnalogWell(this.frame.Get(point)))))
                    {
                        result.Update(frames, point);
                    }
                });

            return result;
        }

        /// <summary>
        /// Returns an empty info when the device size, the physical frame size or the newest frame
        /// has a zero dimension.
        /// </summary>
        private ContactAreaInfo GetLoadingDistribution(FrameMask mask)
        {
            var info = new ContactAreaInfo();

            var size = sessionData.Device.Settings.DeviceSize;
            bool wrongSize = (size.Height == 0) || (size.Width == 0);
            if (wrongSize)
            {
                return (info);
            }

            var realSize = sessionData.Device.Settings.FramePhysSize;

            bool isZeroPhysical = realSize.Height.IsEqualTo(0) ||
                                  realSize.Width.IsEqualTo(0) ||
                                  (frame.Height == 0) ||
                                  (frame.Width == 0);
            if (isZeroPhysical)
            {
                return (info);
            }

            int x;
            int pressed = 0;
            for (int y = 0; y < frame.Height; y++)
            {
                for (x= 0; x < frame.Width; x++)
                {
                    // pressed counts the masked cells, and PressedSensels counts those of them
                    // whose newest-frame value is above 0.
                    if (mask.Get(x, y))
                    {
                        ++pressed;

                        bool threshold = (frame.Get(x, y) > 0);
                        if (threshold)
                        {
                            ++info.PressedSensels;
                        }
                    }
                }
            }
            var ratio = playerSettings.GetMeasurementUnitRatio();
            // Area scales the loaded cell count by the whole frame grid, not the mask: in a 10x10
            // frame with a physical size of 100x100 and ratio 1, 25 loaded cells give 25/100*10000
            // = 2500.
            info.Area = (((double)info.PressedSensels) / (frame.Height * frame.Width) *
                         realSize.Height * realSize.Width * ratio);
            // Share of masked cells that are loaded: 25 of 50 gives 0.5, and an empty mask gives
            // 0.
            info.Square = ((pressed == 0) ? 0 : (((double)info.PressedSensels) / pressed));

            return (info);
        }

        #endregion Logic
    }

}
