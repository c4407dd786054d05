using System;
using System.ComponentModel;
using System.Diagnostics;
using BrisaVo.SDK.Exceptions;
using BrisaVo.Core.Models.Preferences;
using BrisaVo.Core.Visualization;

namespace BrisaVo.Core.Forms.SessionPropertyGrid
{
	/// <summary>
	/// Property-grid model for chart preferences: the constructor copies values out of a
	/// ChartPreferences and FillModel writes them back into one. None of the setters validate, so
	/// any value typed in the grid reaches the stored settings unchanged.
	/// </summary>
	internal class ChartPreferencesVm : BasePropertyGridVm
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double fixedMin;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double fixedMax;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool useFixedMax;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool useFixedMin;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ChartTypes chartType;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int periodSec;

		public static Type ModelType
		{
			get
			{
				return typeof(ChartPreferences);
			}
		}

		public override string GetName
		{
			get
			{
				return f.fv(1192168564);
			}
		}

		/// <summary>
		///     Fixed Min value for the displayed Y axis
		/// </summary>
		[DisplayName("Fixed Min")]
		[Category("Fixed Chart Bounds")]
		[Description("Fixed Min value for the displayed Y axis")]
		public double FixedMin
		{
			get
			{
				return fixedMin;
			}
			set
			{
				fixedMin = value;
			}
		}

		/// <summary>
		///     Fixed Max value for the displayed Y axis
		/// </summary>
		[Description("Fixed Max value for the displayed Y axis")]
		[DisplayName("Fixed Max")]
		[Category("Fixed Chart Bounds")]
		public double FixedMax
		{
			get
			{
				return fixedMax;
			}
			set
			{
				fixedMax = value;
			}
		}

		/// <summary>
		///     Use Fixed Max value for the displayed Y axis
		/// </summary>
		[Description("Use Fixed Max value for the displayed Y axis")]
		[Category("Fixed Chart Bounds")]
		[TypeConverter(typeof(PropertyClassConverter))]
		[DisplayName("Use Fixed Max")]
		public bool UseFixedMax
		{
			get
			{
				return useFixedMax;
			}
			set
			{
				useFixedMax = value;
			}
		}

		/// <summary>
		///     Use Fixed Min value for the displayed Y axis
		/// </summary>
		[Description("Use Fixed Min value for the displayed Y axis")]
		[Category("Fixed Chart Bounds")]
		[TypeConverter(typeof(PropertyClassConverter))]
		[DisplayName("Use Fixed Min")]
		public bool UseFixedMin
		{
			get
			{
				return useFixedMin;
			}
			set
			{
				useFixedMin = value;
			}
		}

		/// <summary>
		///     Visual chart type
		/// </summary>
		[DefaultValue(ChartTypes.Circular)]
		[DisplayName("Type")]
		[Description("Visual chart type")]
		[Category("Settings")]
		public ChartTypes ChartType
		{
			get
			{
				return chartType;
			}
			set
			{
				chartType = value;
			}
		}

		/// <summary>
		///     How many seconds are displayed in a graph
		/// </summary>
		[Description("How many seconds are displayed in a graph")]
		[Category("Settings")]
		[DisplayName("Zoom")]
		public int PeriodSec
		{
			get
			{
				return periodSec;
			}
			set
			{
				periodSec = value;
			}
		}

		/// <summary>
		/// Reads every grid value, including the stored chart type, from the settings.
		/// </summary>
		public ChartPreferencesVm(ChartPreferences e)
		{
			ChartType = e.ChartType;
			UseFixedMin = e.UseFixedMin;
			UseFixedMax = e.UseFixedMax;
			FixedMax = e.FixedMax;
			FixedMin = e.FixedMin;
			PeriodSec = e.PeriodSec;
		}

		public override void FillModel(object e)
		{
			FillChartModel((ChartPreferences)e);
		}

		/// <summary>
		/// Copies the same six values the constructor reads back into the stored settings.
		/// </summary>
		private void FillChartModel(ChartPreferences e)
		{
			e.ChartType = ChartType;
			e.UseFixedMin = UseFixedMin;
			e.UseFixedMax = UseFixedMax;
			e.FixedMax = FixedMax;
			e.FixedMin = FixedMin;
			e.PeriodSec = PeriodSec;
		}
	}
}
