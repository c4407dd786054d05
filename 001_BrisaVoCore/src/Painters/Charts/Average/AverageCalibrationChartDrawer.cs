/*
 * Plots, for each formula mask, its average pressure against session time over the whole session,
 * and then draws the chart cursor. Calc hands the range to ChartCalibrationRangeCalculator. Draw
 * then fetches the frames in that range, adds one curve per mask, rescales the axes and overlays
 * the cursor.
 */
using System.Linq;
using BrisaVo.Core.Formula;
using BrisaVo.Core.Painters.Charts;
using ZedGraph;

namespace BrisaVo.Core.Painters.Charts.Average
{
    internal class AverageCalibrationChartDrawer : IChartDrawer
    {
        private readonly IFormulaPack formulaPack;
        private readonly GraphPane graphPane;
        private readonly ChartCursor chartCursor;
        private readonly ChartCalibrationRangeCalculator calculator;

        public AverageCalibrationChartDrawer(IFormulaPack formulaPack, GraphPane graphPane)
        {
            this.formulaPack = formulaPack;
            this.graphPane = graphPane;
            this.chartCursor = new ChartCursor(graphPane);
            this.calculator  = new ChartCalibrationRangeCalculator(formulaPack);
        }

        public string GetYAxisTitle => "давление отпечатка, пси";
        public string GetXAxisTitle => "время сессии, с";

        public ChartRange Calc(CalcChartPositionArgs args, ChartRange chartRange)
        {
            // The calculator spans every frame and takes only CurrentFrameNo from args.
            var result = calculator.Calc(args, chartRange);
            return result;
        }

        public void Draw(ChartRange calculatedValues)
        {
            // The frames are put into an array because they are read once per mask and again by
            // the cursor.
            var range = this.formulaPack.Get(calculatedValues.FrameRange).ToArray();
            foreach (var mask in this.formulaPack.Masks)
            {
                var points = new PointPairList();
                foreach (var dataFrame in range)
                {
                    // Values are plotted raw, without unit conversion, to match the fixed psi axis
                    // title.
                    points.Add(dataFrame.SessionTime, dataFrame.Slices[mask.No].GetAveragePressure());
                }
                var curve = new LineItem(mask.Name, points, mask.Color, SymbolType.None);
                this.graphPane.CurveList.Add(curve);
            }
            // AxisChange rescales the axes after all curves are added, so the cursor is drawn on
            // the final scale.
            this.graphPane.AxisChange();
            this.chartCursor.Draw(calculatedValues, range);
        }
    }
}
