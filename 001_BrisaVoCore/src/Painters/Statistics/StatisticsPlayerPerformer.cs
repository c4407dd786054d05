/*
 * Builds a statistics table for the player's current position and shows it in a grid. Draw first
 * collects the frames that fall within the configured time window ending at that position. It then
 * adds one row per active selection, or one row for the first selection when none is active, plus
 * a final row for the union of the active selections. The resulting DataTable is then bound to the
 * grid control. Assign must run first, because it stores the session, device settings and
 * status-bar preferences that every later step reads. The row builders share the scratch fields
 * maskStat, pointStat, contactArea and lastFrame, so the order of calls matters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using BrisaVo.Core.Formula;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.Core.Visualization;
using BrisaVo.SDK;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using BrisaVo.Core.Masks;
using BrisaVo.SDK.Tools.Logs;
using BrisaVo.Core.Sessions;
using BrisaVo.SDK.Extensions;
using BrisaVo.Core.Extensions;

namespace BrisaVo.Core.Painters.Statistics
{
    public class StatisticsPlayerPerformer : IPlayerPerformer, IDisposable, IWindowdPainter
    {
        /// <summary>
        /// The parent control passed to the constructor, so Show, Hide and IsActive act on that
        /// parent rather than on the grid.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Control window;

        private readonly StatisticsPainterControl painterControl;

        /// <summary>
        /// Scratch result for the row being built; each row builder and GetFirstSelectionForce
        /// overwrite it.
        /// </summary>
        private SenselStat maskStat;

        /// <summary>
        /// Statistic for the single sensel at column 0, row 0. It is only replaced when that point
        /// lies inside lastFrame, so otherwise it keeps an earlier value.
        /// </summary>
        private SenselStat pointStat;

        private SessionPlayerSettings playerSettings;

        private StatusBarPreferences statusBarPreferences;

        private ContactAreaInfo contactArea;

        private DateTime currentTimeStamp;

        /// <summary>
        /// Rows of the current update, replaced with an empty list at the start of every
        /// UpdateStatistics.
        /// </summary>
        private List<StatisticItems> items;

        private ISessionPlayer sessionPlayer;

        private ISessionData sessionData;

        private IEldedexDevice device;

        /// <summary>
        /// Newest frame of the window built by GetFrames. Its size bounds the point check and the
        /// contact-area loop, so GetFrames must run before any row is built.
        /// </summary>
        private IDataFrame lastFrame;

        private ILogger logger;

        /// <summary>
        /// Adds the grid to the parent immediately. If the parent starts hidden, Hide hides the
        /// parent itself, because Window is that same control.
        /// </summary>
        public StatisticsPlayerPerformer(Control parentControl)
        {
            window = parentControl;
            logger = Di.Get<ILogger>();
            painterControl = new StatisticsPainterControl() {Visible = true, Dock = DockStyle.Fill};
            painterControl.Show();
            parentControl.Controls.Add((Control)painterControl);
            bool hidden = !parentControl.Visible;
            if (hidden)
            {
                Hide();
            }
        }

        public bool IsActive
        {
            get
            {
                // A null window counts as active.
                return Window == null || Window.Visible;
            }
        }

        public Control Window
        {
            get
            {
                return window;
            }
        }

        public string Name
        {
            get
            {
                return Performer.STATISTICS;
            }
        }

        /// <summary>
        /// Stores everything Draw reads. Without a device, playerSettings and statusBarPreferences
        /// stay null, so a later UpdateStatistics fails in GetFrames and ends in its catch block.
        /// </summary>
        public void Assign(ISessionPlayer player, IFormulaPack formulaPack)
        {
            sessionPlayer = player;
            sessionData = player.GetSession().Data;
            device = sessionPlayer.GetSession().Device;
            bool hasDevice = device != null;
            if (hasDevice)
            {
                playerSettings = device.SettingsPack.PlayerSettings;
                statusBarPreferences = device.SettingsPack.StatusBarPreferences;
            }
        }

        public void Disable()
        {
        }

        public void Enable()
        {
        }

        public void ChangeStatus(PlayerStatus status)
        {
        }

        public void Dispose()
        {
            painterControl.Dispose();
        }

        /// <summary>
        /// position is a frame index in the session data and becomes the newest frame of the
        /// statistics window.
        /// </summary>
        public void Draw(int position)
        {
            UpdateStatistics(position);
        }

        public void Show()
        {
            Window.Show();
        }

        public void Hide()
        {
            Window.Hide();
        }

        private void UpdateStatistics(int position)
        {
            // The list is replaced before the try block, so rows from a failed update never mix
            // with the next one.
            items = new List<StatisticItems>();
            try
            {
                IDataFrame[] frames = GetFrames(position);
                CollectStatistics(frames);
                DataTable table = CreateTable(items);
                painterControl.UpdateControls(sessionPlayer, table);
            }
            catch (Exception ex)
            {
                // Only the exception's Source is logged; the grid keeps whatever it showed before.
                logger.Error(ex.Source);
            }
        }

        /// <summary>
        /// Cells are filled by key, and the DataRow indexer throws for a key that isn't a column
        /// name, so every StatisticItems key must match a column from CreateEmptyTable.
        /// </summary>
        private DataTable CreateTable(List<StatisticItems> statisticItems)
        {
            DataTable table = CreateEmptyTable();
            DataRow row;
            DataTable result;
            foreach (StatisticItems item in statisticItems)
            {
                row = table.NewRow();
                foreach (KeyValuePair<string, string> parameter in item.GetParameters())
                {
                    row[parameter.Key] = parameter.Value;
                }

                table.Rows.Add(row);
            }

            ;
            {
                result = table;
                return result;
            }
        }

        private DataTable CreateEmptyTable()
        {
            DataTable table = new DataTable();
            // The empty StatisticItems is created only to read the column names; every column
            // holds text.
            foreach (string columnName in new StatisticItems().GetColumnsNames())
            {
                table.Columns.Add(new DataColumn(columnName, typeof(string)));
            }

            ;
            {
                DataTable result = table;
                return result;
            }
        }

        private void CollectStatistics(IDataFrame[] frames)
        {
            // mask is rebuilt for each active selection, while unionMask collects the OR of all
            // active selections for the total row.
            FrameMask mask = new FrameMask(sessionData.FrameSize);
            FrameMask unionMask = new FrameMask(sessionData.FrameSize);
            bool hasActive = false;
            foreach (DrawnMask selection in sessionData.Selections)
            {
                bool active = selection.Active;
                if (active)
                {
                    unionMask = MergeMask(selection, unionMask);
                    // A fresh frame-sized mask per selection keeps earlier selections out of this
                    // row; only points the selection marks are copied across.
                    mask = new FrameMask(sessionData.FrameSize);
                    for (int y = 0; y < selection.Height; y++)
                    {
                        for (int x = 0; x < selection.Width; x++)
                        {
                            bool selected = selection.Get(x, y);
                            if (selected)
                            {
                                mask.Set(x, y, true);
                            }
                        }
                    }

                    hasActive = true;
                    mask.SetName(selection.Name);
                    AddMaskStatistics(mask, frames);
                }
            }

            ;
            {
                bool noActive = !hasActive;
                if (noActive)
                {
                    // This fallback needs at least one selection. The selection itself becomes the
                    // mask, so SetName just writes back its own name.
                    mask = sessionData.Selections[0];
                    mask.SetName(sessionData.Selections[0].Name);
                    AddMaskStatistics(mask, frames);
                }

                // The union row is always added last. When no selection is active, unionMask has
                // nothing set and reflects no sensels.
                unionMask.SetName(global::f.fv(1192172934));
                AddTotalStatistics(unionMask, frames);
            }
        }

        /// <summary>
        /// ORs the selection into mask over the selection's own width and height, changing and
        /// returning the same mask instance.
        /// </summary>
        private FrameMask MergeMask(DrawnMask selection, FrameMask mask)
        {
            for (int y = 0; y < selection.Height; y++)
            {
                for (int x = 0; x < selection.Width; x++)
                {
                    mask.Set(x, y, (((FrameMask)selection).Get(x, y) | mask.Get(x, y)));
                }
            }

            FrameMask result = mask;
            return result;
        }

        /// <summary>
        /// Builds the total row, whose only figure is the union's force as a percentage of the
        /// first selection's force.
        /// </summary>
        private void AddTotalStatistics(FrameMask mask, IDataFrame[] frames)
        {
            int row = 0;
            int column = 0;
            double maskForce = 0;
            double totalForce = 0;
            maskStat = CalculateSenselStat(mask, false, frames);
            contactArea = CalculateContactArea(mask);
            double percent;
            StatisticItems item;
            // row and column are both 0, so this check only needs a last frame with at least one
            // row and column.
            bool inside = column >= 0 && row >= 0 && (column < lastFrame.Width && row < lastFrame.Height);
            FrameMask pointMask;
            if (inside)
            {
                pointMask = new FrameMask(lastFrame.Size);
                pointMask.Set(column, row, true);
                pointStat = CalculateSenselStat(pointMask, true, frames);
            }

            bool noStat = maskStat == null;
            if (noStat)
            {
                maskStat = new SenselStat();
            }

            bool hasArea = contactArea != null;
            if (hasArea)
            {
                maskForce = maskStat.Average * contactArea.Area;
                // maskForce is computed before this call because GetFirstSelectionForce overwrites
                // maskStat and contactArea with the first selection's values.
                totalForce = GetFirstSelectionForce(frames);
            }

            // Example: union average 4 times area 10 gives 40; first selection average 5 times
            // area 4 gives 20; the percent is 40 / 20 * 100 = 200. A zero first-selection force
            // yields 0 instead of dividing by zero.
            percent = totalForce != 0 ? (maskForce / totalForce * 100) : 0;
            // The percentage is passed as the second constructor argument, so it lands in the
            // minimum-pressure column; every other cell of this row is empty.
            item = new StatisticItems(mask.GetName(), (percent.ToString(global::f.fv(1192172952)) + global::f.fv(1192172965)), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
            items.Add(item);
        }

        /// <summary>
        /// Force is average pressure times contact area for the first selection. As a side effect
        /// it replaces the maskStat and contactArea fields.
        /// </summary>
        private double GetFirstSelectionForce(IDataFrame[] frames)
        {
            double force = 0;
            FrameMask mask = sessionData.Selections[0];
            maskStat = CalculateSenselStat(mask, false, frames);
            contactArea = CalculateContactArea(mask);
            bool hasArea = contactArea != null;
            if (hasArea)
            {
                force = maskStat.Average * contactArea.Area;
            }

            double result = force;
            return result;
        }

        /// <summary>
        /// Builds one selection row. Cells start empty and stay empty when contact area or the
        /// point statistic is missing.
        /// </summary>
        private void AddMaskStatistics(FrameMask mask, IDataFrame[] frames)
        {
            double value;
            int row = 0;
            int column = 0;
            string minPressure = string.Empty;
            string maxPressure = string.Empty;
            string avgPressure = string.Empty;
            string pointMaxPressure = string.Empty;
            string pointMinPressure = string.Empty;
            string force = string.Empty;
            string area = string.Empty;
            string pressedSensels = string.Empty;
            // maskStat covers every selected sensel across all frames of the window, while
            // contactArea uses only lastFrame.
            maskStat = CalculateSenselStat(mask, false, frames);
            contactArea = CalculateContactArea(mask);
            FrameMask pointMask;
            StatisticItems item;
            bool inside = column >= 0 && row >= 0 && (column < lastFrame.Width && row < lastFrame.Height);
            if (inside)
            {
                pointMask = new FrameMask(lastFrame.Size);
                pointMask.Set(column, row, true);
                pointStat = CalculateSenselStat(pointMask, true, frames);
            }

            bool noStat = maskStat == null;
            if (noStat)
            {
                maskStat = new SenselStat();
            }

            value = maskStat.Min;
            minPressure = value.ToString(global::f.fv(1192172952));
            value = maskStat.Max;
            maxPressure = value.ToString(global::f.fv(1192172952));
            value = maskStat.Average;
            avgPressure = value.ToString(global::f.fv(1192172952));
            bool hasArea = contactArea != null;
            if (hasArea)
            {
                // Force is average pressure over the window times the pressed physical area of the
                // last frame.
                value = maskStat.Average * contactArea.Area;
                force = value.ToString(global::f.fv(1192172952));
                // Square is the pressed fraction of the mask, so 0.5 becomes 50.
                value = contactArea.Square * 100;
                // The cell reads the pressed share of the mask, then the physical area, then a
                // unit label picked by the MeasurementUnits flag of the player settings.
                area = (value.ToString(global::f.fv(1192172974)) + global::f.fv(1192172987) + contactArea.Area.ToString(global::f.fv(1192172952)) + (((playerSettings.MeasurementUnits) ? global::f.fv(1192170065) : global::f.fv(1192170053))));
                pressedSensels = contactArea.PressedSensels.ToString();
            }

            // pointStat is a field, so when the point check fails it still holds a value from an
            // earlier row or update.
            bool hasPointStat = pointStat != null;
            if (hasPointStat)
            {
                value = pointStat.Max;
                pointMaxPressure = value.ToString(global::f.fv(1192172952));
                value = pointStat.Min;
                pointMinPressure = value.ToString(global::f.fv(1192172952));
            }

            item = new StatisticItems(mask.GetName(), minPressure, maxPressure, avgPressure, pointMaxPressure, pointMinPressure, force, area, pressedSensels);
            items.Add(item);
        }

        /// <summary>
        /// Walks back from position while a frame is less than StatTime seconds older than the
        /// current frame. Example: StatTime 2, timestamps 0, 1, 2 and 3 s at positions 0 to 3, and
        /// position 3. first goes 3, 2, 1 and stops at 1 (2 s is not less than 2). first++ makes it
        /// 2, so frames holds positions 2 and 3.
        /// </summary>
        private IDataFrame[] GetFrames(int position)
        {
            int first;
            IDataFrame[] frames;
            ISessionData data = sessionData;
            currentTimeStamp = data.GetFrameInfo(position).TimeStamp;
            int statTime = statusBarPreferences.StatTime;
            first = position;
            // first >= 0 is tested first, so frame info for index -1 is never requested.
            while (first >= 0 && currentTimeStamp.Subtract(data.GetFrameInfo(first).TimeStamp).TotalSeconds < statTime)
            {
                first--;
            }

            // With StatTime zero or less the loop never runs, first becomes position + 1, the
            // array is empty and reading its last element throws, which UpdateStatistics catches.
            first++;
            frames = new IDataFrame[position - first + 1];
            for (int i = 0; i < frames.Length; i++)
            {
                frames[i] = data.GetFrame(first + i);
            }

            // lastFrame is the frame at position itself.
            lastFrame = frames[frames.Length - 1];
            IDataFrame[] result = frames;
            return result;
        }

        /// <summary>
        /// Always returns a new SenselStat, never null, fed through SenselStat.Update for each
        /// selected point.
        /// </summary>
        private SenselStat CalculateSenselStat(FrameMask mask, bool singlePoint, IDataFrame[] frames)
        {
            SenselStat stat = new SenselStat();
            // Every selected sensel adds its value from each frame of the window, as in
            // StatisticsPainter.Analysis.
            mask.ForAll((selected, point) =>
            {
                if (selected)
                {
                    stat.Update(frames, point);
                }
            });
            SenselStat result = stat;
            return result;
        }

        /// <summary>
        /// Counts, in lastFrame, the sensels under the mask and those of them with a value above
        /// zero. When a device or physical size is zero or the frame is empty, an empty
        /// ContactAreaInfo comes back rather than null.
        /// </summary>
        private ContactAreaInfo CalculateContactArea(FrameMask mask)
        {
            ContactAreaInfo info = new ContactAreaInfo();
            int maskSensels;
            ContactAreaInfo result;
            double ratio;
            bool noDeviceSize, noFrameSize, selected, pressed;
            System.Drawing.Size deviceSize = sessionData.Device.Settings.DeviceSize;
            noDeviceSize = deviceSize.Height == 0 || deviceSize.Width == 0;
            if (noDeviceSize)
            {
                result = info;
            }
            else
            {
                RealSize physSize = sessionData.Device.Settings.FramePhysSize;
                // Physical sizes are compared to zero within 1e-9, since they are doubles.
                noFrameSize = DoubleExtension.IsZero(physSize.Height, (double)1e-09) || DoubleExtension.IsZero(physSize.Width, (double)1e-09) || lastFrame.Height == 0 || lastFrame.Width == 0;
                if (noFrameSize)
                {
                    result = info;
                }
                else
                {
                    maskSensels = 0;
                    for (int y = 0; y < lastFrame.Height; y++)
                    {
                        for (int x = 0; x < lastFrame.Width; x++)
                        {
                            selected = mask.Get(x, y);
                            if (selected)
                            {
                                maskSensels++;
                                pressed = lastFrame.Get(x, y) > 0;
                                if (pressed)
                                {
                                    info.PressedSensels++;
                                }
                            }
                        }
                    }

                    ratio = playerSettings.GetMeasurementUnitRatio();
                    // Pressed fraction of the whole frame times the physical frame area times the
                    // unit ratio. Example: a 10 x 10 frame with 25 pressed, a 20 x 20 physical
                    // frame and a ratio of 1 give 25 / 100 * 400 = 100.
                    info.Area = (double)info.PressedSensels / (lastFrame.Height * lastFrame.Width) * physSize.Height * physSize.Width * ratio;
                    // Pressed fraction of the mask. For example, 25 pressed out of 50 masked gives
                    // 0.5; an empty mask gives 0 instead of dividing by zero.
                    info.Square = (maskSensels == 0) ? 0 : ((double)info.PressedSensels / maskSensels);
                    result = info;
                }
            }

            return result;
        }
    }
}
