/*
 * Draws the steady stretches of a session as a 0/1 step line over frame numbers. Calc asks the
 * ISteadyFramesFinder from the Di container for the ranges and stores them. It then returns a
 * chart range from 0 to the pack's last frame number for both frames and time. Draw turns the
 * stored ranges into the line; until Calc runs the list is empty, so the line is a single point at
 * the origin.
 */
using System.Collections.Generic;
using System.Drawing;
using BrisaVo.Core.Calibration;
using BrisaVo.Core.Formula;
using BrisaVo.Core.Sessions;
using ZedGraph;
using BrisaVo.Core.Models;

namespace BrisaVo.Core.Painters.Charts
{
	/// <summary>
	/// Рисует отрезки устойчивой картинки по оси X.
	/// </summary>
	/// <remarks>
	/// У оси Y нет единицы измерения.
	/// </remarks>
	internal class SteadyFramesChartDrawer : IChartDrawer
	{
		private readonly GraphPane       _graph;
		private readonly IFormulaPack    _pack;
		private			 IList<Range> ranges = new List<Range>();
		private  readonly ISteadyFramesFinder _finder;

		public SteadyFramesChartDrawer( GraphPane aGraph, ISession aSession)
		{
			_graph    = aGraph;
			_pack     = aSession.FormulaPack;
			_finder   = Di.Get<ISteadyFramesFinder>();
		}

		public void Draw( ChartRange aRanges )
		{
			_graph.CurveList.Add(GeneratePieces());
			_graph.AxisChange();
		}

		private LineItem GeneratePieces()
		{
			var pps = new PointPairList();
			var pieces = ranges;

			pps.Add(0D, 0D);
			foreach( var piece in pieces )
			{
				// Each range becomes a plateau with one-frame ramps: a range from 10 to 20 gives
				// (9,0), (10,1), (20,1) and (21,0).
				pps.Add(piece.From - 1D, 0D);
				pps.Add(piece.From, 1D);
				pps.Add(piece.To, 1D);
				pps.Add(piece.To + 1D, 0D);
			}

			var line = new LineItem(string.Empty, pps, Color.Red, SymbolType.None);
			return line;
		}

		/// <summary>
		/// Наименование оси Y диаграммы.
		/// </summary>
		public string GetYAxisTitle => string.Empty;

		/// <summary>
		/// Наименование оси X диаграммы.
		/// </summary>
		public string GetXAxisTitle => "Номер кадра";

		public ChartRange Calc( CalcChartPositionArgs aArgs,
								ChartRange aRanges )
		{
			var frameCount  = _pack.GetMaxFrameNo();
			
			ranges = _finder.Find(_pack, StructuredLoggerStub.Create());

			var chatRanges = new ChartRange(aArgs.CurrentFrameNo, frameCount)
							{
								FrameRange        = new Range(0, frameCount),
								TheorethicalRange = new Range(0, frameCount),
								TimeRange         = new RangeD(0, frameCount),
								TheorethicalTimeRange = new RangeD(0, frameCount)
							};

			return chatRanges;
		}
	}
}
