/*
 * Holds the on/off switch for each status-bar statistic plus StatTime, the length in seconds of
 * the frame window over which StatusBarPainter gathers statistics. The painter reads the flags on
 * each draw, and its context menu writes them. Instances are copied through CloneSettings and
 * persisted through GetObjectData and the MxSerializationInfo constructor, which use the same
 * keys.
 */
using BrisaVo.Core.Visualization;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;
using System.ComponentModel;
using System.Diagnostics;

namespace BrisaVo.Core.Painters
{
	/// <summary>
	/// The DisplayName, Description and Category attributes on the properties supply their text and
	/// grouping in a property grid.
	/// </summary>
	[SerializationVersion(1)]
	[SerializationGuid(@"55D2515B-1058-4351-A432-7D0F49E87C22")]
	public class StatusBarPreferences : AbstractSettings
	{
		#region fields {

		/// <summary>
		/// The Never state hides the backing fields from the debugger's variable view, so only the
		/// properties appear there.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _minValue;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _maxValue;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _avgPressure;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _absoluteTime;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _senselMax;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _senselMin;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _totalPressure;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _contactArea;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _activeSenselsCount;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int _statTime;


		#endregion fields }

		#region init {

		/// <summary>
		/// Every flag starts false, so a new instance shows no optional statistics; StatTime starts
		/// at 1 second.
		/// </summary>
		public StatusBarPreferences() { StatTime = 1; }

		/// <summary>
		/// Copies every flag and StatTime; a new setting needs a line here as well as in the
		/// serialization constructor and GetObjectData.
		/// </summary>
		protected StatusBarPreferences(StatusBarPreferences pfis)
		{
			MinValue = pfis.MinValue;
			MaxValue = pfis.MaxValue;
			AvgPressure = pfis.AvgPressure;
			AbsoluteTime = pfis.AbsoluteTime;
			SenselMax = pfis.SenselMax;
			SenselMin = pfis.SenselMin;
			TotalPressure = pfis.TotalPressure;
			ContactArea = pfis.ContactArea;
			ActiveSenselsCount = pfis.ActiveSenselsCount;
			StatTime = pfis.StatTime;
		}

		/// <summary>
		/// The first six flags and StatTime are read with GetBoolean and GetInt32 and have no
		/// fallback; the last three use Get with false, so data written without those keys still
		/// loads with them off.
		/// </summary>
		protected StatusBarPreferences(MxSerializationInfo info)
		{
			MinValue = info.GetBoolean(@"_minValue");
			MaxValue = info.GetBoolean(@"_maxValue");
			AvgPressure = info.GetBoolean(@"_avgPressure");
			AbsoluteTime = info.GetBoolean(@"_absoluteTime");
			SenselMax = info.GetBoolean(@"_senselMax");
			SenselMin = info.GetBoolean(@"_senselMin");
			TotalPressure = info.Get(@"_totalPressure", false);
			ContactArea = info.Get(@"_contactArea", false);
			ActiveSenselsCount = info.Get(@"_activeSenselsCount", false);
			StatTime = info.GetInt32(@"_statTime");
		}

		#endregion init }

		#region properties {

		[Description(@"Minimal pressure on the current frame")]
		[DisplayName(@"Min value")]
		[Category(@"Frame Info")]
		[TypeConverter(typeof(PropertyClassConverter))]
		public bool MinValue
		{
			get { return _minValue; }
			set { _minValue = value; }
		}

		[Description(@"Maximal pressure on the current frame")]
		[DisplayName(@"Max value")]
		[Category(@"Frame Info")]
		[TypeConverter(typeof(PropertyClassConverter))]
		public bool MaxValue
		{
			get { return _maxValue; }
			set { _maxValue = value; }
		}

		[Description(@"Average pressure on the current frame")]
		[DisplayName(@"Average pressure")]
		[Category(@"Frame Info")]
		[TypeConverter(typeof(PropertyClassConverter))]
		public bool AvgPressure
		{
			get { return _avgPressure; }
			set { _avgPressure = value; }
		}

		[Description(@"Absolute time when the current frame was recorded")]
		[DisplayName(@"Absolute time")]
		[Category(@"Frame Info")]
		[TypeConverter(typeof(PropertyClassConverter))]
		public bool AbsoluteTime
		{
			get { return _absoluteTime; }
			set { _absoluteTime = value; }
		}

		[Description(@"Maximal pressure on the cell under mouse pointer over last <StatTime> seconds")]
		[DisplayName(@"Maximum")]
		[Category(@"Sensel Info")]
		[TypeConverter(typeof(PropertyClassConverter))]
		public bool SenselMax
		{
			get { return _senselMax; }
			set { _senselMax = value; }
		}

		[Description(@"Minimal pressure on the cell under mouse pointer over last <StatTime> seconds")]
		[DisplayName(@"Minimum")]
		[Category(@"Sensel Info")]
		[TypeConverter(typeof(PropertyClassConverter))]
		public bool SenselMin
		{
			get { return _senselMin; }
			set { _senselMin = value; }
		}

		[Description(@"Total pressure on the current frame")]
		[DisplayName(@"Total Pressure")]
		[Category(@"Frame Info")]
		[TypeConverter(typeof(PropertyClassConverter))]
		public bool TotalPressure
		{
			get { return _totalPressure; }
			set { _totalPressure = value; }
		}

		[Description(@"Area of contact on the sensor surface")]
		[DisplayName(@"Contact Area")]
		[Category(@"Frame Info")]
		[TypeConverter(typeof(PropertyClassConverter))]
		public bool ContactArea
		{
			get { return _contactArea; }
			set { _contactArea = value; }
		}

		[Description(@"Area of contact on the sensor surface")]
		[DisplayName(@"Count of Active Sensels")]
		[Category(@"Frame Info")]
		[TypeConverter(typeof(PropertyClassConverter))]
		public bool ActiveSenselsCount
		{
			get { return _activeSenselsCount; }
			set { _activeSenselsCount = value; }
		}

		/// <summary>
		/// Compared with the seconds between frame timestamps; 0 or less leaves only the selected
		/// frame in the window when earlier frames have earlier timestamps.
		/// </summary>
		[Description(@"Number of seconds over which the statistic will be gathered.")]
		[Category(@"Sensel Info")]
		public int StatTime
		{
			get { return _statTime; }
			set { _statTime = value; }
		}

		#endregion properties }

		/// <summary>
		/// Clones through the copy constructor, so it copies the same fields that constructor does.
		/// </summary>
		public override AbstractSettings CloneSettings() { return new StatusBarPreferences(this); }

		/// <summary>
		/// Writes the base data first, then each value under the key that the serialization
		/// constructor reads it back from.
		/// </summary>
		public override void GetObjectData(MxSerializationInfo info)
		{
			base.GetObjectData(info);
			info.AddValue(@"_minValue", MinValue);
			info.AddValue(@"_maxValue", MaxValue);
			info.AddValue(@"_avgPressure", AvgPressure);
			info.AddValue(@"_absoluteTime", AbsoluteTime);
			info.AddValue(@"_senselMax", SenselMax);
			info.AddValue(@"_senselMin", SenselMin);
			info.AddValue(@"_totalPressure", TotalPressure);
			info.AddValue(@"_contactArea", ContactArea);
			info.AddValue(@"_activeSenselsCount", ActiveSenselsCount);
			info.AddValue(@"_statTime", StatTime);
		}
	}
}
