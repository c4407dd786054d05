/*
 * Works out a chart range that always covers the whole session, for the calibration chart. Calc
 * fills the given ChartRange with the frame range from zero to the pack's highest frame number and
 * with the time span of those frames. The theoretical range is set equal to the actual one.
 */
using System.Linq;
using BrisaVo.Core.Formula;
using BrisaVo.SDK.Models;
using BrisaVo.Core.Models;

namespace BrisaVo.Core.Painters.Charts
{
    internal class ChartCalibrationRangeCalculator
    {
        private readonly IFormulaPack formulaPack;

        public ChartCalibrationRangeCalculator(IFormulaPack formulaPack)
        {
            this.formulaPack = formulaPack;
        }

        /// <summary>
        /// The chartRange passed in is changed and then returned, and args supplies only
        /// CurrentFrameNo.
        /// </summary>
        public ChartRange Calc(CalcChartPositionArgs args, ChartRange chartRange)
        {
            Range range = this.CalcRange();
            RangeD rangeD = this.CalcTimeRange(range);
            chartRange.CurrentFrameNo = args.CurrentFrameNo;
            chartRange.FrameRange = range;
            chartRange.TimeRange = rangeD;
            // Because the whole session is shown, the theoretical values are the same as the
            // actual ones.
            chartRange.TheorethicalTimeRange = rangeD;
            chartRange.VisibleDurationSec = rangeD.GetDifference();
            chartRange.TheorethicalRange = range;

            var result = chartRange;
            return result;
        }

        private RangeD CalcTimeRange(Range range)
        {
            // With no frames the time range is empty, starting and ending at zero.
            var data = this.formulaPack.Get(range).ToArray();
            if (data.Length == 0)
            {
                return new RangeD(0, 0);
            }
            // Min and Max are used instead of the first and last frames, so the result does not
            // rely on frame order.
            var startTime = data.Min(f => f.SessionTime);
            var endTime = data.Max(f => f.SessionTime);
            var result = new RangeD(startTime, endTime);
            return result;
        }

        private Range CalcRange()
        {
            var maxFrameNo = this.formulaPack.GetMaxFrameNo();
            // A negative highest frame number means there are no frames, so Range.Empty is
            // returned.
            if (maxFrameNo < 0)
            {
                var result0 = Range.Empty;
                return result0;
            }
            // For example, a highest frame number of 99 gives Range(0, 99).
            var range = new Range(0, maxFrameNo);
            var result = range;
            return result;
        }
    }
}
