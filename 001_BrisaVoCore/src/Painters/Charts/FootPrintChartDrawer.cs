/*
 * Plots the intensity profiles of one footprint frame: column sums along the X axis, and row sums
 * turned on their side. Calc must run first, because it loads the current frame, fills Hfr and
 * Vfr, and derives Max and Porog; Draw does nothing while Vfr is still null. The returned chart
 * range spans 0 to Max for frames and time alike. When the requested frame is missing, the arrays
 * from the previous call stay in place.
 */
using System;
using System.Drawing;
using System.Linq;
using BrisaVo.Core.Sessions;
using ZedGraph;

namespace BrisaVo.Core.Painters.Charts
{
	internal class FootPrintChartDrawer : IChartDrawer
	{
		private readonly GraphPane _graph;
		private readonly ISession  _session;
		private readonly Size      _frameSize;
		/// <summary>
		/// Hfr holds one scaled sum per row (length Height), and Vfr holds one per column (length
		/// Width).
		/// </summary>
		private double[]           Hfr;
		private double[]           Vfr;

		//
		//         Max
		//          ┌─╨──────┬───┐
		//          │        │   │
		//   Horiz  │        │ Max
		//  ◄───────┼────,───┤   │
		//          │  \     │   │
		//          │ Porogв │   │
		//          └────────┴───┘
		//                   Vert

		private int Max;
		/// <summary>
		/// Porog is the rounded-up largest column sum and Max the rounded-up largest row sum; they
		/// set how far the two lines stretch.
		/// </summary>
		private int Porog;


		public FootPrintChartDrawer( GraphPane aGraph,
									 ISession aSession )
		{
			_graph     = aGraph;
			_session   = aSession;
			_frameSize = _session.FrameSize;
		}
		
		public void Draw( ChartRange aRanges )
		{
			if( Vfr == null )
				return;
			_graph.CurveList.Add(GenerateHorLine());
			_graph.CurveList.Add(GenerateVertLine());
			_graph.AxisChange();
		}

		private LineItem GenerateVertLine()
		{
			var pps     = new PointPairList();
			// Rows are spread from Porog downward: with Porog 50 and Height 10, x is 5, so row 0
			// sits at 50 and row 9 at 5.
			var x       = (double) Porog / _frameSize.Height;
			var vertPos = _frameSize.Height * x;
			for( var i = 0; i < _frameSize.Height; i++ )
			{
				pps.Add(Hfr[i], vertPos);
				vertPos -= x;
			}
			var line = new LineItem("Vert", pps, Color.Navy, SymbolType.None);
			return line;
		}

		private double[] Horizontal( ushort[] aFootPrint, double aScale )
		{
			var arrSum = new double[_frameSize.Width];

			for( var x = 0; x < _frameSize.Width; x++ )
			{
				var sum = 0;
				for( var y = 0; y < _frameSize.Height; y++ )
				{
					// The footprint is stored row by row, so cell (x, y) is at y * Width + x; the
					// int sum is then divided by the frame's scale as a double.
					sum += aFootPrint[y * _frameSize.Width + x];
				}
				arrSum[x] = sum / aScale;
			}
			return arrSum;
		}

		private double[] Vertical( ushort[] aFootPrint, double aScale )
		{
			var arrSum = new double[_frameSize.Height];

			for( var y = 0; y < _frameSize.Height; y++ )
			{
				var sum = 0;
				for( var x = 0; x < _frameSize.Width; x++ )
				{
					sum += aFootPrint[y * _frameSize.Width + x];
				}
				arrSum[y] = sum / aScale;
			}
			return arrSum;
		}


		private LineItem GenerateHorLine()
		{
			var pps      = new PointPairList();
			var x        = (double) Max / _frameSize.Width;
			var horisPos = 0D;
			for( var i = 0; i < _frameSize.Width; i++ )
			{
				// The step is added before each point, so with Max 80 and Width 40 the columns
				// land at 2, 4, … 80.
				horisPos += x;
				pps.Add(horisPos, Vfr[i]);
			}
			var line = new LineItem("Horiz", pps, Color.HotPink, SymbolType.None);
			return line;
		}

		/// <summary>
		/// Наименование оси Y диаграммы.
		/// </summary>
		public string GetYAxisTitle => "Относительная интенсивность, %";

		/// <summary>
		/// Наименование оси X диаграммы.
		/// </summary>
		public string GetXAxisTitle => "Дискретные отсчеты";

		public ChartRange Calc( CalcChartPositionArgs aArgs,
								ChartRange aRanges )
		{
			GetFootPrintAndGenerateChart(aArgs.CurrentFrameNo);
			if( Vfr == null )
				return aRanges;

			var charRanges = new ChartRange(aArgs.CurrentFrameNo, Max)
							{
								FrameRange       = new Models.Range(0, Max),
								TheorethicalRange = new Models.Range(0, Max),
								TimeRange        = new Models.RangeD(0, Max),
								TheorethicalTimeRange = new Models.RangeD(0, Max),
							};
			return charRanges;

		}

		private void GetFootPrintAndGenerateChart( int aFrameNo )
		{
			var frame = _session.GetFrame( aFrameNo );
			if( frame == null )
				return;
			var footPrintArray = frame.GetArray();
			Hfr   = Vertical(footPrintArray, frame.Scale);
			Vfr   = Horizontal(footPrintArray, frame.Scale);
			Max   = Convert.ToInt32(Math.Ceiling(Hfr.Max()));
			Porog = Convert.ToInt32(Math.Ceiling(Vfr.Max()));
		}
	}
}
