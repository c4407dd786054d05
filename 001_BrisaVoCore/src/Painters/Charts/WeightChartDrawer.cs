using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using BrisaVo.Core.Formula;
using BrisaVo.Core.Localization;
using BrisaVo.Core.Painters.Charts.QaProfiles;
using BrisaVo.SDK.Configs;
using ZedGraph;

namespace BrisaVo.Core.Painters.Charts
{
	/// <summary>
	/// Plots the weight of every mask over session time, one curve per mask in that mask's name
	/// and colour; in developer mode an enabled QA profile adds its reference weight and the
	/// allowed deviation around it.
	/// </summary>
	internal class WeightChartDrawer : IChartDrawer
	{
		private readonly ChartQaProfile _profile;
		private readonly IFormulaPack _pack;
		private readonly GraphPane    _pane;
		private readonly ChartCursor  _cursor;
		private readonly ChartRangeCalculator _ranger;

		public WeightChartDrawer( ChartQaProfile aProfile,
								  IFormulaPack   aPack,
								  GraphPane      aPane )
		{
			_profile = aProfile;
			_pack    = aPack;
			_pane    = aPane;
			_cursor  = new ChartCursor(aPane);
			_ranger  = new ChartRangeCalculator(aPack);
		}

		/// <summary>
		/// Наименование оси Y диаграммы.
		/// </summary>
		public string GetYAxisTitle => "Вес, фунт";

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
					ppYlist.Add(frame.SessionTime, frame.Slices[mask.No].Weight);
				}
				_pane.CurveList.Add(new LineItem(mask.Name, ppYlist, mask.Color, SymbolType.None));
			}

			if( Config.App.DevMode && _profile != null && _profile.IsEnable && frames.Length > 1 )
			{
				var from = frames.First().SessionTime;
				var to   = frames.Last().SessionTime;
				_pane.CurveList.Add(CreateLine(from, to, -_profile.Deviation));
				_pane.CurveList.Add(CreateLine(from, to, 0));
				_pane.CurveList.Add(CreateLine(from, to, +_profile.Deviation));
			}

			_pane.AxisChange();
			_cursor.Draw(aRanges, frames);
		}

		/// <summary>
		/// Reference line at the profile weight times (1 + deviation); the nominal one is dashed.
		/// </summary>
		private LineItem CreateLine( double aFrom, double aTo, double aDeviation )
		{
			var percent = Convert.ToInt32(aDeviation * 100);
			var name    = percent == 0 ? _profile.Name : _profile.Name + (percent > 0 ? "+" : "") + percent;
			var weight  = _profile.WeightInLb * (1 + aDeviation);
			var line    = new LineItem(name, new PointPairList { { aFrom, weight }, { aTo, weight } }, Color.DarkRed, SymbolType.None);
			if( percent == 0 )
			{
				line.Line.DashOn  = 4;
				line.Line.DashOff = 7;
				line.Line.Style   = DashStyle.Custom;
			}
			return line;
		}
	}
}
