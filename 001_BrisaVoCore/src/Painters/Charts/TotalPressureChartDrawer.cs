/*
 * Plots total pressure over session time, with one curve per mask of the formula pack in the
 * mask's name and colour. Calc forwards to ChartRangeCalculator. Draw fetches the frames of the
 * chosen range once, builds each mask's curve from that mask's slice, rescales the axes and draws
 * the cursor over the same frames.
 */
using System.Linq;
using BrisaVo.Core.Formula;
using BrisaVo.SDK.Models;
using ZedGraph;
using BrisaVo.Core.Localization;

namespace BrisaVo.Core.Painters.Charts
{
	internal class TotalPressureChartDrawer : IChartDrawer
	{
		private readonly IFormulaPack _pack;
		private readonly GraphPane    _pane;
		private readonly ChartCursor  _cursor;
		private readonly ChartRangeCalculator _ranger;

		public TotalPressureChartDrawer( IFormulaPack aPack,
										 GraphPane       aPane )
		{
			_pack   = aPack;
			_pane   = aPane;
			_cursor = new ChartCursor(aPane);
			_ranger = new ChartRangeCalculator(aPack);
		}
		/// <summary>
		/// Наименование оси Y диаграммы.
		/// </summary>
		public string GetYAxisTitle => _pack.DataUnits == BrisaVoDataUnits.Atm ? "Давление, Атм" : "Давление, кПа";

		/// <summary>
		/// Наименование оси X диаграммы.
		/// </summary>
		public string GetXAxisTitle => $"Время, {Time.Second}";

		public ChartRange Calc( CalcChartPositionArgs aArgs,
								ChartRange aRanges )
		{
			var charRanges = _ranger.Calc(aArgs, aRanges);
			return charRanges;
		}

		public void Draw( ChartRange aRanges )
		{
			var frames = _pack.Get(aRanges.FrameRange).ToArray();

			foreach( var mask in _pack.Masks )
			{
				var ppYlist = new PointPairList();
				foreach( var frame in frames )
				{
					// Values are plotted as stored; only the Y-axis title depends on DataUnits,
					// which reads Atm for Atm and kPa for anything else.
					ppYlist.Add(frame.SessionTime, frame.Slices[mask.No].TotalPressures);
				}
				{
					var line = new LineItem(mask.Name, ppYlist, mask.Color, SymbolType.None);
					_pane.CurveList.Add(line);
				}
			}
			_pane.AxisChange();
			_cursor.Draw(aRanges, frames);
		}
	}
}
