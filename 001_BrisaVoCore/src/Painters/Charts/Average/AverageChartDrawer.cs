/*
 * Plots, for each formula mask, its average pressure against session time, converted to the
 * pressure units chosen in the player settings. The constructor fixes a single multiplier from the
 * pack's data units to those units and uses the units name as the Y-axis title. Calc hands the
 * range to ChartRangeCalculator. Draw fetches the frames, adds one scaled curve per mask, rescales
 * the axes and draws the cursor.
 */
using System.Linq;
using BrisaVo.SDK;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Models;
using ZedGraph;

namespace BrisaVo.Core.Painters.Charts.Average
{
    using BrisaVo.Core.Formula;

    internal class AverageChartDrawer : IChartDrawer
    {
        private readonly IFormulaPack formulaPack;
        private readonly GraphPane graphPane;
        private readonly ChartCursor chartCursor;
        /// <summary>
        /// This is taken once in the constructor, so a later change to the units setting needs a
        /// new drawer. For example, a multiplier of 2 plots an average of 10 as 20.
        /// </summary>
        private readonly double convertCoefficient;
        private readonly ChartRangeCalculator calculator;
        private readonly string pressureUnits;

        public AverageChartDrawer(IFormulaPack formulaPack, GraphPane graphPane, SettingsPack settingsPack)
        {
            this.formulaPack = formulaPack;
            this.graphPane = graphPane;
            this.chartCursor = new ChartCursor(graphPane);
            var selectedUnits = settingsPack.PlayerSettings.PressureUnits;
            // The axis title is the units value's ToString text.
            this.pressureUnits = selectedUnits.ToString();
            IUnitsConverter unitsConverter = SdkServiceLocator.UnitsConverter();
            this.convertCoefficient = unitsConverter.GetMultiplier(formulaPack.DataUnits, selectedUnits);
            this.calculator = new ChartRangeCalculator(formulaPack);
        }

        public string GetYAxisTitle => this.pressureUnits;
        public string GetXAxisTitle => "время сессии, с";

        public ChartRange Calc(CalcChartPositionArgs args, ChartRange chartRange)
        {
            var result = this.calculator.Calc(args, chartRange);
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
                    // Each average is scaled by the multiplier before plotting.
                    points.Add(dataFrame.SessionTime, dataFrame.Slices[mask.No].GetAveragePressure() * this.convertCoefficient);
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
