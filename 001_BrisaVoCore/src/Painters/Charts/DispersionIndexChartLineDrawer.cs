/*
 * Draws one mask's dispersion index over a frame range as a curve in the mask's own name and
 * colour, with chart times divided by 1000 on the x axis.
 */
using System.Collections.Generic;
using System.Linq;
using BrisaVo.Core.Formula;
using BrisaVo.Core.Masks;
using ZedGraph;
using BrisaVo.Core.Formula.ChartTime;
using BrisaVo.Core.Formula.DispersionIndex;

namespace BrisaVo.Core.Painters.Charts
{
    internal class DispersionIndexChartLineDrawer : IChartLineDrawer
    {
        private readonly DispersionIndexFormulaArchive dispersionIndexFormulaArchive;
        private readonly ChartTimeFormulaArchive chartTimeFormulaArchive;

        public DispersionIndexChartLineDrawer(IFormulaArchivePack f)
        {
            this.dispersionIndexFormulaArchive = f.GetFormulaArchive<DispersionIndexFormulaArchive>();
            this.chartTimeFormulaArchive = f.GetFormulaArchive<ChartTimeFormulaArchive>();
        }

        public void Draw(DrawnMask mask, Models.Range r, GraphPane graph)
        {
            var points = new PointPairList();
            // Dispersion is fetched per mask number, while the chart times are shared by all
            // masks.
            IList<int> dispersionIndexes = this.dispersionIndexFormulaArchive.Get(r, mask.No);
            IList<double> chartTimes = this.chartTimeFormulaArchive.Get(r);
            // Values and times are paired by index. Extra entries in the longer list are dropped,
            // so the curve has as many points as the shorter list.
            int count = System.Math.Min(dispersionIndexes.Count, chartTimes.Count);
            for (int i = 0; i < count; i++)
                points.Add(chartTimes[i] / 1000.0, dispersionIndexes[i]);

            var line = new LineItem(mask.Name, points, mask.Color, SymbolType.None);
            graph.CurveList.Add(line);
        }
    }
}
