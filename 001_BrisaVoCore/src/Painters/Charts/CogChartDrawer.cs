/*
 * Plots the centre-of-pressure track of a session as two time curves, red for X and blue for Y, in
 * the measurement unit taken from the player settings. Calc only forwards to ChartRangeCalculator.
 * Draw reads the frames of the chosen frame range and feeds each Cog into a CogStatistics. It
 * converts the shifted coordinates with per-axis factors built from the device's physical size and
 * device size, appends both curves to the pane, and draws the shared ChartCursor over the same
 * frames.
 */
using System.Drawing;
using System.Linq;
using BrisaVo.Core.Formula;
using BrisaVo.Core.Visualization;
using BrisaVo.SDK.Devices;
using ZedGraph;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.Core.Localization;

namespace BrisaVo.Core.Painters.Charts
{
	internal class CogChartDrawer : IChartDrawer
	{
		private readonly DeviceSettings _deviceSettings;
		private readonly string         _measurementUnitLabel;
		private readonly IFormulaPack   _pack;
		private readonly GraphPane      _pane;
		private readonly ChartCursor    _cursor;
		private readonly ChartRangeCalculator _ranger;

		public CogChartDrawer( SessionPlayerSettings aSettings,
							   DeviceSettings        aDeviceSettings,
							   IFormulaPack          aPack,
							   GraphPane             aPane )
		{
			_deviceSettings       = aDeviceSettings;
			_measurementUnitLabel = aSettings.GetMeasurementUnitLabel();
			_pack                 = aPack;
			_pane                 = aPane;
			_cursor               = new ChartCursor(aPane);
			_ranger               = new ChartRangeCalculator(aPack);
		}

		/// <summary>
		/// Наименование оси Y диаграммы.
		/// </summary>
		public string GetYAxisTitle => _measurementUnitLabel;

		/// <summary>
		/// Наименование оси X диаграммы.
		/// </summary>
		public string GetXAxisTitle => $"Время, {Time.Second}";


		public ChartRange Calc( CalcChartPositionArgs aArgs,
								ChartRange aRange )
		{
			var charRange = _ranger.Calc(aArgs, aRange);

			return charRange;
		}

		public void Draw( ChartRange aRanges )
		{
			var   ppXlist = new PointPairList();
			var   settings = _deviceSettings;
			// Each factor is physical size over device size on that axis; for example, a physical
			// width of 480 over a device width of 48 gives 10 per unit.
			var   cogStat = new CogStatistics(settings.DevicePhysSize.Width / settings.DeviceSize.Width,
											  settings.DevicePhysSize.Height / settings.DeviceSize.Height,
											  _measurementUnitLabel);
			var   ppYlist0 = new PointPairList();
			var   frames   = _pack.Get(aRanges.FrameRange).ToArray();
			int   fn       = frames.Length;
			for( int i = 0; i < fn; i++ )
			{
				var f     = frames[i];
				var cog   = f.Cog;
				double time = f.SessionTime;
				// Add runs before GetShiftX and GetShiftY, so each point's offset is read from
				// statistics that already include this frame.
				cogStat.Add(cog);
				ppXlist.Add(time, (cog.X - cogStat.GetShiftX()) * cogStat.X_toMeasurementUnits_K);
				ppYlist0.Add(time, (cog.Y - cogStat.GetShiftY()) * cogStat.Y_toMeasurementUnits_K);
			}
			_pane.CurveList.Add(new LineItem( "ЦД XchT, мм", ppXlist, Color.Red, SymbolType.None));
			_pane.CurveList.Add(new LineItem( "ЦД YchT, мм", ppYlist0, Color.Blue, SymbolType.None));

			_pane.AxisChange();
			_cursor.Draw(aRanges, frames);
		}
	}
}
