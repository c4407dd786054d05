/*
 * Works out which frames and which span of session time a chart shows for a current frame and
 * visible period. Calc first moves the previous window by any drag or wheel shift. It then picks a
 * frame range: a trailing window while recording, or a window kept around the cursor otherwise.
 * Next it stretches that range to cover the full period, converts the frames to session times
 * through the formula pack, and writes everything back into the ChartRange it received.
 * Frame-to-second conversions use one average rate: the last frame number divided by its session
 * time.
 */
using System;
using BrisaVo.Core.Formula;
using BrisaVo.Core.Formula.Data;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.SDK.Extensions;
using BrisaVo.Core.Models;

namespace BrisaVo.Core.Painters.Charts
{
    internal class ChartRangeCalculator
    {
        private readonly IFormulaPack pack;

        public ChartRangeCalculator(IFormulaPack pack)
        {
            this.pack = pack;
        }

        /// <summary>
        /// The shift must be applied first, because the review calculation starts from the previous
        /// window's From and To.
        /// </summary>
        public ChartRange Calc(CalcChartPositionArgs args, ChartRange oldRange)
        {
            oldRange = applyShift(args, oldRange);
            var range = calcFrameRange(args, oldRange);

            var ourCalcRange = calcMyRange(range, args.VisibleDurationSec);
            var timeRange = calcTimeRange(range);
            oldRange.CurrentFrameNo = args.CurrentFrameNo;
            oldRange.VisibleDurationSec = args.VisibleDurationSec;
            oldRange.FrameRange = range;
            oldRange.TimeRange = timeRange;
            oldRange.TheorethicalTimeRange = calcTheorethicalTimeRange(timeRange, range, ourCalcRange);
            oldRange.TheorethicalRange = ourCalcRange;

            return oldRange;
        }

        private RangeD calcTimeRange(Range range)
        {
            var result = new RangeD(pack.Get(range.From).SessionTime, pack.Get(range.To).SessionTime);
            return result;
        }

        /// <summary>
        /// Scales the real end time by the ratio of frame ends. A 0–20 s span over frames ending at
        /// 200, stretched to end at 300, gives an end of 30 s.
        /// </summary>
        private RangeD calcTheorethicalTimeRange(RangeD timeRange, Range range, Range ourCalcRange)
        {
            var result = ourCalcRange.IsEmpty
                ? RangeD.Empty
                : new RangeD(timeRange.From, timeRange.To*ourCalcRange.To/range.To);
            return result;
        }

        /// <summary>
        /// Stretches the frame range so that, at its current density, it would cover the whole
        /// visible period. With From 100, Count 100 and 10 s covered, a 30 s period gives coef 3
        /// and To = 100 + 300 - 1 = 399. A zero time span returns Empty instead of dividing by
        /// zero.
        /// </summary>
        private Range calcMyRange(Range range, double visibleDurationSec)
        {
            if (range.IsEmpty)
                return Range.Empty;

            var currCalcDuration = pack.GetByFrameNoOrLast(range.To).SessionTime -
                                   pack.Get(range.From).SessionTime;
            var isZero = currCalcDuration.IsZero();
            if (isZero)
                return Range.Empty;

            var coef = visibleDurationSec/currCalcDuration;
            var count = range.From + Convert.ToInt32(range.Count*coef) - 1;

            var result = new Range(range.From, count);

            return result;
        }

        /// <summary>
        /// Moves both ends by Shift. If From drops below 0, the window slides to start at 0 with
        /// its width kept, so 10..110 shifted by -30 becomes 0..100. The upper end is limited later
        /// by the Math.Min clamps in CalcFrameRangeForReview.
        /// </summary>
        private static ChartRange applyShift(CalcChartPositionArgs args, ChartRange oldRange)
        {
            ChartRange result;
            var needApplyShift = args.Shift != 0;

            if (needApplyShift)
            {
                var range = new Range(oldRange.FrameRange.From + args.Shift, oldRange.FrameRange.To + args.Shift);

                var rangeOutOfRange = range.From < 0;
                if (rangeOutOfRange)
                {
                    range = new Range(0, range.To - range.From);
                }

                oldRange.CurrentFrameNo = oldRange.CurrentFrameNo;
                oldRange.VisibleDurationSec = oldRange.VisibleDurationSec;
                oldRange.FrameRange = range;

                result = oldRange;
            }
            else
            {
                result = oldRange;
            }

            return result;
        }

        private Range calcFrameRange(CalcChartPositionArgs args, ChartRange range)
        {
            if (args.PlayerStatus == PlayerStatus.Record)
            {
                return calcFrameRange(args.CurrentFrameNo, args.VisibleDurationSec);
            }

            return CalcFrameRangeForReview(args.CurrentFrameNo, args.VisibleDurationSec, range);
        }

        /// <summary>
        /// Average frames per second. A session with 500 as its last frame number at 25 s gives 20.
        /// It is 0 when there are fewer than two frames or the last session time is zero.
        /// </summary>
        private double calcCoef()
        {
            int maxFrameNo = pack.GetMaxFrameNo();

            if (maxFrameNo < 1)
                return 0;

            var data = pack.Get(maxFrameNo);
            var sessionTime = data.SessionTime;

            var result = maxFrameNo/sessionTime;
            return double.IsInfinity(result) ? 0 : result;
        }

        /// <summary>
        /// Keeps the cursor at least a margin of a tenth of the period away from both edges, grows
        /// the window to the full period, then trims it back. The steps run in order: left margin,
        /// right margin, grow To, grow From, trim To, trim From. At exactly 20 frames per second
        /// with a 30 s period (3 s margin), old window 0..600 and the cursor at 29 s: To grows by
        /// 40 to 640, then From advances by 40, giving 40..640. An empty session returns the
        /// default Range.
        /// </summary>
        public Range CalcFrameRangeForReview(int currnetFrameNo, double visibleSec, ChartRange oldRange)
        {
            var offsetPercent = 0.1;
            var ecartSec = visibleSec*offsetPercent;
            var maxFrameNo = pack.GetMaxFrameNo();

            if (maxFrameNo < 0)
                return default(Range);
            
            var fromFrameNo = Math.Min(maxFrameNo, oldRange.FrameRange.From);
            var fromTime = pack.Get(fromFrameNo).SessionTime;
            
            var toFrameNo = Math.Min(maxFrameNo, oldRange.FrameRange.To);
            var toTime = pack.Get(toFrameNo).SessionTime;

            var currFrameTime = pack.Get(currnetFrameNo).SessionTime;
            double cadrInSec = calcCoef();

            if ((currFrameTime - fromTime) < ecartSec && fromFrameNo > 0)
            {
                var lowerOut = ecartSec - (currFrameTime - fromTime);

                var framesCount = Convert.ToInt32(lowerOut*cadrInSec);

                if (fromFrameNo - framesCount < 0)
                {
                    fromFrameNo = 0;
                }
                else
                {
                    fromFrameNo -= framesCount;
                }

                fromTime = pack.Get(fromFrameNo).SessionTime;
            }

            if ((toTime - currFrameTime) < ecartSec && toFrameNo < maxFrameNo)
            {
                var upOut = ecartSec - (toTime - currFrameTime);

                var framesCount = Convert.ToInt32(upOut*cadrInSec);

                if (toFrameNo + framesCount > maxFrameNo)
                {
                    toFrameNo = maxFrameNo;
                }
                else
                {
                    toFrameNo += framesCount; // добавляем
                }

                toTime = pack.Get(toFrameNo).SessionTime;
            }

            if ((toTime - fromTime) < visibleSec && toFrameNo < maxFrameNo)
            {
                var e = visibleSec - (toTime - fromTime);

                var d = Convert.ToInt32(e*cadrInSec);

                if (toFrameNo + d < maxFrameNo)
                {
                    toFrameNo += d;
                }
                else
                {
                    toFrameNo = maxFrameNo;
                }

                toTime = pack.Get(toFrameNo).SessionTime;
            }

            if ((toTime - fromTime) < visibleSec && fromFrameNo > 0)
            {
                var e = visibleSec - (toTime - fromTime);
                var d = Convert.ToInt32(e*cadrInSec);

                if (fromFrameNo - d < 0)
                {
                    fromFrameNo = 0;
                }
                else
                {
                    fromFrameNo -= d;
                }

                fromTime = pack.Get(fromFrameNo).SessionTime;
            }

            // The window is too long and the cursor is far from its end, so To is cut back to the
            // later of cursor plus margin and From plus the period.
            if (((toTime - fromTime) > visibleSec) && (toTime - currFrameTime > ecartSec))
            {
                var maxCalcTime = currFrameTime + ecartSec;
                var maxPeriodTime = fromTime + visibleSec;

                var toTimeCut = toTime - Math.Max(maxCalcTime, maxPeriodTime);

                int shift = Convert.ToInt32(toTimeCut*cadrInSec);
                toFrameNo -= shift;
                toTime = pack.Get(toFrameNo).SessionTime;
            }

            // fromTime is not refreshed after this step because nothing below reads it.
            if ((toTime - fromTime) > visibleSec && (currFrameTime - fromTime) > ecartSec)
            {
                var maxCalcTime = Math.Min(
                    currFrameTime - ecartSec,
                    toTime - visibleSec);

                var frames = maxCalcTime - fromTime;

                int shift = Convert.ToInt32(frames*cadrInSec);
                fromFrameNo += shift;
            }
            var result = new Range(fromFrameNo, toFrameNo);

            return result;
        }

        /// <summary>
        /// While recording, the window ends at the current frame and starts nine tenths of the
        /// period earlier, clamped to frame 0. At 20 frames per second with a 30 s period, 540
        /// frames are covered, so frame 1000 gives 460..1000.
        /// </summary>
        private Range calcFrameRange(int currnetFrameNo, double visibleSec)
        {
            var ecartTime = visibleSec*0.9;
            var cadrInSec = calcCoef();

            var frames = Convert.ToInt32(ecartTime*cadrInSec);

            var fromFrameNo = currnetFrameNo - frames;

            const int firstFrameNo = 0;
            if (fromFrameNo < firstFrameNo)
            {
                fromFrameNo = firstFrameNo;
            }

            var result = new Range(fromFrameNo, currnetFrameNo);
            return result;
        }
    }
}
