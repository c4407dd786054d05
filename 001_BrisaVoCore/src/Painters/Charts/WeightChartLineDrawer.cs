/*
 * Draws one mask's weight over a frame range, pairing weights and chart times by index. In
 * developer mode with an enabled QA profile, it adds three horizontal reference lines: one at the
 * profile weight and one each at plus and minus its deviation. The reference lines span from the
 * first to the last plotted x value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using BrisaVo.Core.Formula;
using BrisaVo.Core.Masks;
using BrisaVo.Core.Models;
using BrisaVo.Core.Painters.Charts.QaProfiles;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Extensions;
using ZedGraph;
using BrisaVo.Core.Formula.ChartTime;
using BrisaVo.Core.Formula.Weight;

namespace BrisaVo.Core.Painters.Charts
{
    internal class WeightChartLineDrawer : IChartLineDrawer
    {
        private readonly ChartQaProfile profile;
        private readonly bool hasProfile;
        private readonly WeightFormulaArchive weightFormulaArchive;
        private readonly ChartTimeFormulaArchive chartTimeFormulaArchive;

        public WeightChartLineDrawer(ChartQaProfile profile, IFormulaArchivePack f)
        {
            this.profile = profile;
            this.weightFormulaArchive = f.GetFormulaArchive<WeightFormulaArchive>();
            this.chartTimeFormulaArchive = f.GetFormulaArchive<ChartTimeFormulaArchive>();
            // Evaluated once per drawer, so changes to DevMode or the profile's IsEnable after
            // construction do not affect this instance.
            this.hasProfile = Config.App.DevMode && this.profile != null && this.profile.IsEnable;
        }

        public void Draw(DrawnMask mask, BrisaVo.Core.Models.Range r, GraphPane graph)
        {
            var points = new PointPairList();
            IList<double> weights = this.weightFormulaArchive.Get(r, mask.No);
            IList<double> chartTimes = this.chartTimeFormulaArchive.Get(r);
            int count = Math.Min(weights.Count, chartTimes.Count);
            for (int i = 0; i < count; i++)
                points.Add(chartTimes[i] / 1000.0, weights[i]);

            var line = new LineItem(mask.Name, points, mask.Color, SymbolType.None);
            graph.CurveList.Add(line);

            // At least two plotted points are needed to take a start and an end x from.
            if (hasProfile && points.Count > 1)
                DrawProfile(graph, points.First().X, points.Last().X);
        }

        private void DrawProfile(GraphPane graph, double xFrom, double xTo)
        {
            graph.CurveList.Add(CreateLine(xFrom, xTo, profile.WeightInLb, profile.Name, -profile.Deviation));
            graph.CurveList.Add(CreateLine(xFrom, xTo, profile.WeightInLb, profile.Name, 0));
            graph.CurveList.Add(CreateLine(xFrom, xTo, profile.WeightInLb, profile.Name, +profile.Deviation));
        }

        private LineItem CreateLine(double xFrom, double xTo, double weight, string name, double deviation)
        {
            // Deviation is a fraction. A deviation of 0.05 becomes percent 5, giving the label
            // name+5 and a line at weight × 1.05, so 100 lb becomes 105.
            int percent = Convert.ToInt32(deviation * 100);
            if (percent != 0)
                name += (percent > 0 ? "+" : "-") + percent;

            weight = weight * (1 + deviation);
            var list = new PointPairList
            {
                { xFrom, weight },
                { xTo, weight },
            };
            var line = new LineItem(name, list, Color.DarkRed, SymbolType.None);
            // Only the centre line, where the rounded percent is 0, is dashed (4 on, 7 off). A
            // deviation under half a percent also rounds to 0 and is drawn dashed.
            if (percent == 0)
            {
                line.Line.DashOn = 4;
                line.Line.DashOff = 7;
                line.Line.Style = DashStyle.Custom;
            }
            return line;
        }
    }
}
