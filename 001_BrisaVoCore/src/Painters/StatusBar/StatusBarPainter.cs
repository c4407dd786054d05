/*
 * Shows statistics about the current playback frame in a WinForms ToolStrip status bar: frame
 * number, time since the first frame, absolute time, min/max/average and total pressure over the
 * selection, contact area, active sensel count, and the min/max of one chosen sensel. Assign must
 * run before any draw so the session, the device's player settings and StatusBarPreferences are
 * known. Each Draw gathers a window of recent frames, computes the statistics into fields, and
 * then writes the label texts. A context menu toggles each preference, collapses or restores its
 * label's width, and redraws the last drawn frame.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using BrisaVo.Core.Configs;
using BrisaVo.Core.Devices;
using BrisaVo.Core.Formula;
using BrisaVo.Core.Masks;
using BrisaVo.Core.Models;
using BrisaVo.Core.Painters;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.SDK.Extensions;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Tools;
using BrisaVo.SDK.Configs;
using BrisaVo.Core.Visualization;
using BrisaVo.Core.Sessions;
using BrisaVo.Core.Extensions;

namespace BrisaVo.Core.Painters.StatusBar
{
	/// <summary>
	/// Owns one status label per statistic; a label is hidden by setting its width to zero, not by
	/// removing it from the strip.
	/// </summary>
	[SerializationVersion(1)]
	[SerializationGuid(@"67D5CBCD-63CC-449d-9E0B-DD2ADA289F75")]
	internal class StatusBarPainter : BasePainter, IPainter, IDisposable, IWindowdPainter
	{
		#region consts {

		protected const int CONTACT_AREA_WIDTH=180;
		protected const int POS_X_WIDTH=30;
		protected const int POS_Y_WIDTH=30;
		protected const string FRAME_NUM=@"Frame Number: ";
		protected const string ABS_TIME=@"Absolute Time: ";
		protected const string MAX_VALUE = @"Max: ";
		protected const string CONTACT_AREA = @"Contact Area: ";
		protected const string SENSEL_MAXPRESS_VALUE = @"Max Sensel Press.: ";
		protected const string SENSEL_MINPRESS_VALUE = @"Min Sensel Press.: ";
		protected const string TOTAL_PRESSURE = @"Total: ";
		protected const string AVERAGE_VALUE = @"Avg: ";
		protected const string SELPOINT_X_POSITION = @"X: ";
		protected const string SELPOINT_Y_POSITION = @"Y: ";
		protected const string REL_TIME = @"RelTime: ";

		#endregion consts }

		#region fields {

		private StatusBarPreferences Prefs;
		private int selectedFrameNo;
		/// <summary>
		/// Holds the number of the frame last drawn, not a count, and is what the frame-number
		/// label shows.
		/// </summary>
		private int prevFramesStatValuesCount;
		/// <summary>
		/// Last frame of the window built by getFramesStatValues, which is the drawn frame itself;
		/// every statistic reads its sensel values from here.
		/// </summary>
		private IDataFrame prevFrame;
		private readonly ToolStripStatusLabel _contactAreaLabel;
		private readonly ToolStripStatusLabel _contactAreaValue;
		private ContactAreaInfo contactAreaValue;
		private DateTime selectedFrameTime;
		private DateTime firstFrameTime;
		private ToolStripStatusLabel _framenumLabel;
		private ToolStripStatusLabel _framenumValue;
		private ToolStripStatusLabel _timeValue;
		private ToolStripStatusLabel _minValueLabel;
		private ToolStripStatusLabel _maxValueLabel;
		private ToolStripStatusLabel _avgValueLabel;
		private ToolStripStatusLabel _absTimeLabel;
		private ToolStripStatusLabel _maxSensPressLabel;
		private ToolStripStatusLabel _minSensPressLabel;
		private ToolStripStatusLabel _mousePositionLabelX;
		private ToolStripStatusLabel _mousePositionLabelY;
		/// <summary>
		/// Zero-based sensel coordinates set by ChangeCurrentSensel; the per-sensel statistic is
		/// computed only while they fall inside prevFrame.
		/// </summary>
		private int _pressedSenselPositionX;
		private int _pressedSenselPositionY;
		/// <summary>
		/// Null after a draw in which none of Min, Max, Avg or Total is enabled; drawStatus then
		/// substitutes an empty SenselStat.
		/// </summary>
		private SenselStat activeSenselStat;
		private SenselStat pressedSenselStat;
		private SessionPlayers.SessionPlayerSettings playerSettings;
		private ToolStripStatusLabel _totalPressureLabel;

		#endregion fields }

		#region init {

		private const int INIT_WIDTH_FRAME_NUM_LABEL = 180;
		private const int INIT_WIDTH_FRAME_NUM_VAL = 80;
		private const int INIT_WIDTH_TIME_VAL = 150;
		private const int INIT_WIDTH_MIN_VAL = 60;
		private const int INIT_WIDTH_MAX_VAL = 70;
		private const int INIT_WIDTH_AVG_VAL = 120;
		private const int INIT_WIDTH_ABS_TIME_VAL = 200;
		private const int INIT_WIDTH_SENSEL_MAX_PRESS_VAL = 120;
		private const int INIT_WIDTH_SENSEL_MIN_PRESS_VAL = 120;
		private const int INIT_WIDTH_TOTAL_PRESS_VAL = 140;

		/// <summary>
		/// Creates every label with AutoSize off, so the widths set here and in the menu handler
		/// decide what is visible; labels given no width here keep their default width.
		/// </summary>
		public StatusBarPainter(ToolStrip e)
			: base(null)
		{
			_framenumLabel = new ToolStripStatusLabel {
				AutoSize = false,
				Width = INIT_WIDTH_FRAME_NUM_LABEL
			};
			_framenumValue = new ToolStripStatusLabel {
				AutoSize = false,
				Width = INIT_WIDTH_FRAME_NUM_VAL
			};
			_timeValue = new ToolStripStatusLabel {
				AutoSize = false,
				Width = INIT_WIDTH_TIME_VAL
			};
			_minValueLabel = new ToolStripStatusLabel {
				AutoSize = false
			};
			_maxValueLabel = new ToolStripStatusLabel {
				AutoSize = false
			};
			_avgValueLabel = new ToolStripStatusLabel {
				AutoSize = false
			};
			_absTimeLabel = new ToolStripStatusLabel {
				AutoSize = false,
				Alignment = ToolStripItemAlignment.Left
			};
			_maxSensPressLabel = new ToolStripStatusLabel {
				AutoSize = false,
				Alignment = ToolStripItemAlignment.Left
			};
			_minSensPressLabel = new ToolStripStatusLabel {
				AutoSize = false,
				Alignment = ToolStripItemAlignment.Left
			};
			_totalPressureLabel = new ToolStripStatusLabel {
				AutoSize = false,
				Alignment = ToolStripItemAlignment.Left
			};
			_mousePositionLabelX = new ToolStripStatusLabel {
				AutoSize = false,
				Width = POS_X_WIDTH,
				Alignment = ToolStripItemAlignment.Right
			};
			_mousePositionLabelY = new ToolStripStatusLabel {
				AutoSize = false,
				Width = POS_Y_WIDTH,
				Alignment = ToolStripItemAlignment.Right
			};
			_contactAreaLabel = new ToolStripStatusLabel {
				AutoSize = false,
				Width = CONTACT_AREA_WIDTH,
				Alignment = ToolStripItemAlignment.Left
			};
			_contactAreaValue = new ToolStripStatusLabel {
				AutoSize = false,
				Width = CONTACT_AREA_WIDTH,
				Alignment = ToolStripItemAlignment.Left
			};
			// Items already on the strip are removed, so this painter's labels are the only ones
			// on it.
			e.Items.Clear();
			List<ToolStripItem> drawStatItems = new List<ToolStripItem> { _framenumValue, _framenumLabel, _timeValue, _minValueLabel, _maxValueLabel, _avgValueLabel, _absTimeLabel, _maxSensPressLabel, _minSensPressLabel, _mousePositionLabelX, _mousePositionLabelY, _contactAreaLabel, _contactAreaValue };
			// The total-pressure label is created in every mode but placed on the strip, and
			// offered in the menu, only in developer mode.
			if (Config.App.DevMode) { drawStatItems.Add(_totalPressureLabel); }
			e.Items.AddRange(drawStatItems.ToArray());
			e.ContextMenuStrip = createContextMenuStrip();
		}

		#endregion init }

		#region properties {

		public string Name => "Status Bar";
		public Control Window => ParentControl;

		#endregion properties }

		#region context menu {

		private ContextMenuStrip createContextMenuStrip()
		{
			ContextMenuStrip _contextMenu = new ContextMenuStrip();
			ToolStripMenuItem _mitem = new ToolStripMenuItem("Min value") { Tag = _minValueLabel };
			_contextMenu.Items.Add(_mitem);
			_mitem = new ToolStripMenuItem(MAX_VALUE) { Tag = _maxValueLabel };
			_contextMenu.Items.Add(_mitem);
			_mitem = new ToolStripMenuItem(AVERAGE_VALUE) { Tag = _avgValueLabel };
			_contextMenu.Items.Add(_mitem);
			_mitem = new ToolStripMenuItem(ABS_TIME) { Tag = _absTimeLabel };
			_contextMenu.Items.Add(_mitem);
			_mitem = new ToolStripMenuItem(SENSEL_MAXPRESS_VALUE) { Tag = _maxSensPressLabel };
			_contextMenu.Items.Add(_mitem);
			_mitem = new ToolStripMenuItem(SENSEL_MINPRESS_VALUE) { Tag = _minSensPressLabel };
			_contextMenu.Items.Add(_mitem);
			if (Config.App.DevMode) {
				_mitem = new ToolStripMenuItem(TOTAL_PRESSURE) { Tag = _totalPressureLabel };
				_contextMenu.Items.Add(_mitem);
			}
			_mitem = new ToolStripMenuItem(CONTACT_AREA) { Tag = _contactAreaLabel };
			_contextMenu.Items.Add(_mitem);
			_mitem = new ToolStripMenuItem("Count of Active Sensels") { Tag = _contactAreaValue };
			_contextMenu.Items.Add(_mitem);
			_contextMenu.ShowCheckMargin = true;
			_contextMenu.ItemClicked += ContextMenuItem_Clicked;
			return _contextMenu;
		}

		#endregion context menu }

		/// <summary>
		/// Picks up player settings and preferences from the session's device after the base
		/// Assign; with no device both keep their earlier values.
		/// </summary>
		public void Assign(ISessionPlayer session, IFormulaArchivePack signatureFormulaPackage)
		{
			Assign(session);
			var device=Session.Device;
			if(device != null) { playerSettings = device.SettingsPack.PlayerSettings; Prefs = device.SettingsPack.StatusBarPreferences; }
		}

		/// <summary>
		/// Gathers the frames used for statistics: the selected frame plus the earlier ones whose
		/// timestamps lie less than Prefs.StatTime seconds before it. It also records the selected
		/// frame's number and timestamp and the first frame's timestamp for the time labels.
		/// </summary>
		private IDataFrame[] getFramesStatValues(int frameNo)
		{
			ISessionData model = this.Session;
			selectedFrameTime = model.GetFrameInfo(frameNo).TimeStamp;
			selectedFrameNo = frameNo;
			firstFrameTime = model.GetFrameInfo(0).TimeStamp;
			var statTime=Prefs.StatTime; int startFrameNo=frameNo;
			// Walks backward until the index drops below zero or a frame is at least StatTime
			// seconds older. Example: frames 0.25 s apart, frameNo 10 at 2.5 s, StatTime 1: frame
			// 6 at 1.5 s differs by exactly 1.0, so the loop stops at 6.
			while((--startFrameNo >= 0) && selectedFrameTime.Subtract(model.GetFrameInfo(startFrameNo).TimeStamp).TotalSeconds < statTime) {}
			// Stepping forward past the frame that stopped the loop gives the first frame inside
			// the window; in the example frames 7 to 10, four frames, are fetched. With StatTime 0
			// only the selected frame remains.
			++startFrameNo; IDataFrame[] frames = new IDataFrame[(frameNo - startFrameNo + 1)]; for(int _ = 0; _ < frames.Length; _++) frames[_] = model.GetFrame(startFrameNo + _);
			// The window always ends at frameNo, so prevFrame is the selected frame.
			prevFrame = frames[(frames.Length - 1)];
			prevFramesStatValuesCount = selectedFrameNo;
			return frames;
		}

		/// <summary>
		/// Recomputes only the statistics whose preferences are on. The selection mask is the union
		/// of all active drawn masks; when none is active the first selection stands in for it.
		/// </summary>
		private void readSessionStat(IDataFrame[] frameArray)
		{
			if(Prefs.MinValue || Prefs.MaxValue || Prefs.AvgPressure || Prefs.ContactArea || Prefs.TotalPressure || Prefs.ActiveSenselsCount) {
				FrameMask selFrame = new FrameMask(Session.FrameSize); bool hasRealSel = false;
				foreach(DrawnMask mask in Session.Selections) {
					if(mask.Active) {
						for(int y = 0; y < mask.Height; ++y) {
							for(int x = 0; x < mask.Width; ++x) {
								// A sensel set in any active mask stays set in the union.
								if(mask.Get(x, y)) { selFrame.Set(x, y, true); }
							}
						}
						hasRealSel = true;
					}
				}
				if(!hasRealSel)	{ selFrame = Session.Selections[0]; }
				// Total pressure needs the average, so enabling it keeps activeSenselStat computed
				// as well.
				activeSenselStat = Prefs.MinValue || Prefs.MaxValue || Prefs.AvgPressure || Prefs.TotalPressure ? readStat(selFrame, false, frameArray) : null;
				// Total pressure also needs the area, so enabling it keeps contactAreaValue
				// computed as well.
				contactAreaValue = Prefs.ContactArea || Prefs.TotalPressure || Prefs.ActiveSenselsCount ? readStat(selFrame) : null;
			}
			// The pressed-sensel statistic is recomputed only when one of its preferences is on
			// and the position lies inside the frame; otherwise pressedSenselStat keeps the value
			// from the last time it was computed.
			if((Prefs.SenselMax || Prefs.SenselMin) && _pressedSenselPositionX >= 0 && _pressedSenselPositionY >= 0 && _pressedSenselPositionX < prevFrame.Width && _pressedSenselPositionY < prevFrame.Height) {
				FrameMask pressedSenselFrame = new FrameMask(prevFrame.Size); pressedSenselFrame.Set(_pressedSenselPositionX, _pressedSenselPositionY, true);
				pressedSenselStat = readStat(pressedSenselFrame, true, frameArray);
			}
		}

		public void Draw(int frameNo) { drawStatus(frameNo); }
		public void Disable() { }
		public void Enable() { }
		private void RefreshControl() { drawStatus(selectedFrameNo); }

		/// <summary>
		/// Runs getFramesStatValues and then readSessionStat, which fill the fields read below;
		/// exceptions from the label writes are logged, and labels already written keep their new
		/// text.
		/// </summary>
		private void drawStatus(int frameNo)
		{
			var frameArray = getFramesStatValues(frameNo);
			readSessionStat(frameArray);
			try {
				_framenumValue.Text = FRAME_NUM + ": " + prevFramesStatValuesCount;
				StringBuilder sb = new StringBuilder(12);
				// Time since the first frame as hours, minutes, seconds and milliseconds; 62.5 s
				// gives 00:01:02.500.
				TimeSpan ts = selectedFrameTime.Subtract(firstFrameTime);
				sb.Append(ts.Hours.ToString(@"00")).Append(':');
				sb.Append(ts.Minutes.ToString(@"00")).Append(':');
				sb.Append(ts.Seconds.ToString(@"00")).Append('.');
				sb.Append(ts.Milliseconds.ToString(@"000"));
				_timeValue.Text = REL_TIME + ": " + sb.ToString();
				if(activeSenselStat == null) { activeSenselStat = new SenselStat(); }
				// Labels whose preference is off are not rewritten here and keep whatever text
				// they had.
				if(Prefs.MinValue) _minValueLabel.Text = string.Format(@"{0}: ", "Min value") + activeSenselStat.Min.ToString("##0");
				if(Prefs.MaxValue) _maxValueLabel.Text = MAX_VALUE + ": " + activeSenselStat.Max.ToString("##0");
				if(Prefs.AvgPressure) _avgValueLabel.Text = AVERAGE_VALUE + ": " + activeSenselStat.Average.ToString("##0");
				if(contactAreaValue != null) {
					// Total pressure is average pressure times contact area; an average of 40 and
					// an area of 12.5 shows 500.
					if(Prefs.TotalPressure) _totalPressureLabel.Text = TOTAL_PRESSURE + ": " + (activeSenselStat.Average * contactAreaValue.Area).ToString(@"##0");
					// Square is a fraction of the selection shown as a percentage (0.25 shows 25),
					// followed by the area with a unit chosen by the player's measurement setting.
					if(Prefs.ContactArea) _contactAreaLabel.Text = CONTACT_AREA + ": " + (contactAreaValue.Square * 100).ToString(@"##0.#####") + "% (" + contactAreaValue.Area.ToString(@"##0") + (playerSettings.MeasurementUnits ? "mm\u00B2)" : "in\u00B2)");
					if(Prefs.ActiveSenselsCount) _contactAreaValue.Text = string.Format(@"{0}: {1}", "Count of Active Sensels", contactAreaValue.PressedSensels);
				}
				if(Prefs.AbsoluteTime) _absTimeLabel.Text = ABS_TIME + ": " + selectedFrameTime.ToString(@"yyyy-MM-dd HH:mm:ss.fffffff");
				if(pressedSenselStat != null) {
					_maxSensPressLabel.Text = SENSEL_MAXPRESS_VALUE + ": " + pressedSenselStat.Max.ToString("##0");
					_minSensPressLabel.Text = SENSEL_MINPRESS_VALUE + ": " + pressedSenselStat.Min.ToString("##0");
				}
			}
			catch(Exception x) { Logger.Error(x); }
		}

		/// <summary>
		/// Identifies the statistic by the clicked item's text, so the texts in
		/// createContextMenuStrip and these comparisons must stay identical. The new checked state
		/// becomes the preference and sets the label's width, where zero hides it.
		/// </summary>
		private void ContextMenuItem_Clicked(object sender, ToolStripItemClickedEventArgs e)
		{
			if(Session == null) { return; }
			ToolStripMenuItem _clickedItem = (ToolStripMenuItem)e.ClickedItem;
			if(!_clickedItem.Text.Equals(@"-")) { _clickedItem.Checked = !_clickedItem.Checked; }
			if(_clickedItem.Text.Equals("Min value")) {
				Prefs.MinValue = _clickedItem.Checked;
				_minValueLabel.Width = Prefs.MinValue ? INIT_WIDTH_MIN_VAL : 0;
			}
			else if(_clickedItem.Text.Equals(MAX_VALUE)) {
				Prefs.MaxValue = _clickedItem.Checked;
				_maxValueLabel.Width = Prefs.MaxValue ? INIT_WIDTH_MAX_VAL : 0;
			}
			else if(_clickedItem.Text.Equals(AVERAGE_VALUE)) {
				Prefs.AvgPressure = _clickedItem.Checked;
				_avgValueLabel.Width = Prefs.AvgPressure ? INIT_WIDTH_AVG_VAL : 0;
			}
			else if(_clickedItem.Text.Equals(ABS_TIME)) {
				Prefs.AbsoluteTime = _clickedItem.Checked;
				_absTimeLabel.Width = Prefs.AbsoluteTime ? INIT_WIDTH_ABS_TIME_VAL : 0;
			}
			else if(_clickedItem.Text.Equals(SENSEL_MAXPRESS_VALUE)) {
				Prefs.SenselMax = _clickedItem.Checked;
				_maxSensPressLabel.Width = Prefs.SenselMax ? INIT_WIDTH_SENSEL_MAX_PRESS_VAL : 0;
			}
			else if(_clickedItem.Text.Equals(SENSEL_MINPRESS_VALUE)) {
				Prefs.SenselMin = _clickedItem.Checked;
				_minSensPressLabel.Width = Prefs.SenselMin ? INIT_WIDTH_SENSEL_MIN_PRESS_VAL : 0;
			}
			else if(_clickedItem.Text.Equals(TOTAL_PRESSURE)) {
				Prefs.TotalPressure = _clickedItem.Checked;
				_totalPressureLabel.Width = Prefs.TotalPressure ? INIT_WIDTH_TOTAL_PRESS_VAL : 0;
			}
			else if(_clickedItem.Text.Equals(CONTACT_AREA)) {
				Prefs.ContactArea = _clickedItem.Checked;
				_contactAreaLabel.Width = Prefs.ContactArea ? CONTACT_AREA_WIDTH : 0;
			}
			else if(_clickedItem.Text.Equals(@"Count of Active Sensels")) {
				Prefs.ActiveSenselsCount = _clickedItem.Checked;
				_contactAreaValue.Width = Prefs.ActiveSenselsCount ? CONTACT_AREA_WIDTH : 0;
			}
			// Redraws the frame last drawn so the change shows at once.
			RefreshControl();
		}

		/// <summary>
		/// Stores the chosen sensel and shows it one-based: sensel (0, 4) shows X 1 and Y 5. Its
		/// statistics change only on the next draw.
		/// </summary>
		public void ChangeCurrentSensel(Point pressedSensel)
		{
			_pressedSenselPositionY = pressedSensel.Y; _pressedSenselPositionX = pressedSensel.X;
			_mousePositionLabelX.Text = SELPOINT_X_POSITION + ": " + (_pressedSenselPositionX + 1);
			_mousePositionLabelY.Text = SELPOINT_Y_POSITION + ": " + (_pressedSenselPositionY + 1);
		}

		/// <summary>
		/// Collects min, max, and the sum and count for the average over the set mask bits. Values
		/// come only from prevFrame; frameArray is just passed on to Paint. The pressed-sensel mask
		/// has one set bit, so Paint runs once and refreshes the X/Y labels.
		/// </summary>
		private SenselStat readStat(FrameMask mask, bool pressedSensel, IDataFrame[] frameArray)
		{
			SenselStat Stat = new SenselStat();
			mask.ForAll((_, point) => {
				if(!_) return; if(pressedSensel) {
					Paint(point, true, frameArray);
				}
				Stat.Min = Math.Min(Stat.Min, prevFrame.Get(point));
				Stat.Max = Math.Max(Stat.Max, prevFrame.Get(point));
				Stat.AvgSum += prevFrame.Get(point);
				++Stat.AvgItemsCount;
			});
			return Stat;
		}

		/// <summary>
		/// Counts the selected sensels and, among them, those whose value in prevFrame is above
		/// zero. A zero device size, physical size or frame size returns an empty result.
		/// </summary>
		private ContactAreaInfo readStat(FrameMask mask)
		{
			ContactAreaInfo result = new ContactAreaInfo(); var frameSize = Session.Device.Settings.DeviceSize;
			if(frameSize.Height == 0 || frameSize.Width == 0) { return result; }
			var physSize = Session.Device.Settings.FramePhysSize;
			if(physSize.Height.IsEqualTo(0) ||	physSize.Width.IsEqualTo(0) || prevFrame.Height == 0 || prevFrame.Width == 0) { return result; }
			int selectedSensels = 0;
			for(int y = 0; y < prevFrame.Height; ++y) {
				for(int x = 0; x < prevFrame.Width; ++x) {
					if(mask.Get(x, y)) {
						++selectedSensels;
						if(prevFrame.Get(x, y) > 0) { ++result.PressedSensels; }
					}
				}
			}
			var ratio = playerSettings.GetMeasurementUnitRatio();
			// Scales the pressed share of the whole frame, not of the selection, by the physical
			// frame area and the unit ratio: 64 pressed of 16x16 sensels on a 100 by 100 frame
			// gives 0.25 * 10000 * ratio.
			result.Area = ((double)(result.PressedSensels) / (prevFrame.Height * prevFrame.Width)) * physSize.Height * physSize.Width * ratio;
			// Share of the selection that is pressed; 64 of 128 selected gives 0.5. An empty
			// selection gives 0 instead of dividing by zero.
			result.Square = selectedSensels == 0 ? 0 : ((double)result.PressedSensels / selectedSensels);
			return result;
		}

		/// <summary>
		/// Shows the position of the pressed sensel in the X and Y labels, one-based like
		/// ChangeCurrentSensel.
		/// </summary>
		private void Paint(Point point, bool pressedSensel, IDataFrame[] frameArray)
		{
			// Calls with pressedSensel false change nothing.
			if(!pressedSensel) { return; }
			_mousePositionLabelX.Text = SELPOINT_X_POSITION + ": " + (point.X + 1);
			_mousePositionLabelY.Text = SELPOINT_Y_POSITION + ": " + (point.Y + 1);
		}

		#region IDisposable Members

		/// <summary>
		/// Disposes every label, including the total-pressure label, which may never have been
		/// added to the strip.
		/// </summary>
		public void Dispose()
		{
			_contactAreaLabel?.Dispose();
			_contactAreaValue?.Dispose();
			_framenumLabel?.Dispose();
			_framenumValue?.Dispose();
			_timeValue?.Dispose();
			_minValueLabel?.Dispose();
			_maxValueLabel?.Dispose();
			_avgValueLabel?.Dispose();
			_absTimeLabel?.Dispose();
			_maxSensPressLabel?.Dispose();
			_minSensPressLabel?.Dispose();
			_totalPressureLabel?.Dispose();
			_mousePositionLabelX?.Dispose();
			_mousePositionLabelY?.Dispose();
		}

		#endregion
	}
}
