/*
 * Builds one chart curve for a mask by pairing average-pressure values with chart times over the
 * same frame range. ChartPainter calls Draw once per active mask, after clearing the pane's
 * curves.
 */
namespace BrisaVo.Core.Painters.Charts
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using Core.Formula;
    using Core.Masks;
    using Core.Models;
    using SDK.Extensions;
    using SDK.Models;
    using ZedGraph;
    using Core.Formula.AveragePressure;
    using Core.Formula.ChartTime;
    
    internal class AverageChartLineDrawer : IChartLineDrawer
    {
        private readonly AveragePressureFormulaArchive averagePressureArchive;

        private readonly ChartTimeFormulaArchive chartTimeArchive;
        
        public AverageChartLineDrawer(IFormulaArchivePack archivePack)
        {
            this.averagePressureArchive = archivePack.GetFormulaArchive<AveragePressureFormulaArchive>();
            this.chartTimeArchive = archivePack.GetFormulaArchive<ChartTimeFormulaArchive>();
        }
        
        public void Draw(DrawnMask mask, Range range, GraphPane pane)
        {
            PointPairList points = new PointPairList();
            IList<double> pressures = this.averagePressureArchive.Get(range, mask.No);
            IList<double> times = this.chartTimeArchive.Get(range);
            // Only the shorter list's length is plotted, so 120 pressures with 118 times give 118
            // points and the extra pressures are dropped.
            int count = Math.Min(pressures.Count, times.Count);
            for (int i = 0; i < count; i++)
            {
                // Dividing by 1000 puts times on the painter's X scale, where a click's X is
                // multiplied by 1000 before being compared with milliseconds from start; 2500
                // becomes 2.5.
                points.Add(times[i] / 1000, pressures[i]);
            }
            var line = new LineItem(mask.Name, points, mask.Color, SymbolType.None);
            pane.CurveList.Add(line);
        }
    }
}
