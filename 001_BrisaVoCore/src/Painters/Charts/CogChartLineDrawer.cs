/*
 * Plots the centre of gravity over a frame range as two curves against chart time divided by 1000:
 * X in red and Y in blue. Both archives are read for the same range and paired by index. Each
 * point is offset by a running shift and scaled from device units into the player's measurement
 * unit.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BrisaVo.Core.Devices;
using BrisaVo.Core.Formula;
using BrisaVo.Core.Masks;
using BrisaVo.Core.Models;
using BrisaVo.Core.Visualization;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using ZedGraph;
using BrisaVo.Core.Formula.ChartTime;
using BrisaVo.Core.Formula.Cog;
using BrisaVo.Core.Extensions;
using PointD = BrisaVo.SDK.Models.PointD;

namespace BrisaVo.Core.Painters.Charts
{
    internal class CogChartLineDrawer : IChartLineDrawer
    {
        private readonly IEldedexDevice device;
        private readonly string measurementLabel;
        private readonly CogFormulaArchive cogFormulaArchive;
        private readonly ChartTimeFormulaArchive chartTimeFormulaArchive;

        public CogChartLineDrawer(IEldedexDevice device, IFormulaArchivePack f)
        {
            this.device = device;
            this.measurementLabel = this.device.SettingsPack.PlayerSettings.GetMeasurementUnitLabel();
            this.cogFormulaArchive = f.GetFormulaArchive<CogFormulaArchive>();
            this.chartTimeFormulaArchive = f.GetFormulaArchive<ChartTimeFormulaArchive>();
        }

        public void Draw(DrawnMask mask, BrisaVo.Core.Models.Range r, GraphPane graph)
        {
            var pX = new PointPairList();
            var s = device.Settings;
            // The scale factors are physical size per device unit along each axis. The unit label
            // is captured once in the constructor.
            var statistics = new CogStatistics(s.DevicePhysSize.Width / s.DeviceSize.Width,
                s.DevicePhysSize.Height / s.DeviceSize.Height,
                measurementLabel);

            var pY = new PointPairList();
            IList<PointD> cogs = cogFormulaArchive.Get(r);
            IList<double> chartTimes = chartTimeFormulaArchive.Get(r);
            // Lists of different lengths are cut to the shorter one, so an empty archive draws
            // empty curves.
            int count = Math.Min(cogs.Count, chartTimes.Count);
            for (int i = 0; i < count; i++)
            {
                var cog = cogs[i];
                var chartTime = chartTimes[i];
                // Each point is added before the shift is read, so the offset used for point i
                // comes from statistics that already include it.
                statistics.Add(cog);
                pX.Add(chartTime / 1000.0, (cog.X - statistics.GetShiftX()) * statistics.X_toMeasurementUnits_K);
                pY.Add(chartTime / 1000.0, (cog.Y - statistics.GetShiftY()) * statistics.Y_toMeasurementUnits_K);
            }

            graph.CurveList.Add(new LineItem("X, {0}".Loc(measurementLabel), pX, Color.Red, SymbolType.None));
            graph.CurveList.Add(new LineItem("Y, {0}".Loc(measurementLabel), pY, Color.Blue, SymbolType.None));
        }
    }
}
