/*
 * Decides which frames and time span a chart shows and where its vertical cursor line sits.
 * Calibration data is checked first and gets the whole range whatever the player status. A playing
 * session keeps the current frame near the right edge. Otherwise the window is centred on the
 * current frame, or the previous window is kept. Frame rate is estimated from the session's
 * timestamps and also sizes the wheel scroll step.
 */
using System;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.Core.Models;
using BrisaVo.Core.Extensions;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Extensions;
using BrisaVo.Core.Sessions;

namespace BrisaVo.Core.Painters.Charts
{
    internal class ChartPositionCalculator
    {
        public ChartPosition Calc(CalcChartPositionArgs e, ChartPosition x)
        {
            if (e.SessionData is CalibrationSessionData)
                return Calc_CalibrationData(e);

            if (e.PlayerStatus == SessionPlayerStatus.Play)
                return Calc_Play(e);

            return Calc_DataViewing(e, x);
        }

        /// <summary>
        /// Scrolls by a fifteenth of the visible period. A 30 s period at 25 frames/s gives 50
        /// frames, negated when scrolling down.
        /// </summary>
        public int CalcWheelShift(bool directionUp, ISessionData c, double periodSec)
        {
            double framesPerSecond = CalcFramesPerSecond(c);
            var shift = Convert.ToInt32((periodSec / 15) * framesPerSecond);
            return directionUp
                ? shift
                : -shift;
        }

        private ChartPosition Calc_DataViewing(CalcChartPositionArgs e, ChartPosition prev)
        {
            var r = new ChartPosition(e.CurrentPosition, e.PeriodSec);
            // While no recentre is requested and the period is unchanged within 1e-09, the old
            // window is kept and only the cursor line follows the current frame.
            if (!prev.RequireCenter && e.PeriodSec.IsEqualTo(prev.PeriodSec, 1e-09))
            {
                r.FrameRange = prev.FrameRange;
                r.TimeRange = prev.TimeRange;
                r.VerticalLineTime = e.SessionData.GetTimeFromStart(e.CurrentPosition).TotalSeconds;
                return r;
            }

            double framesPerSecond = CalcFramesPerSecond(e);
            var frames = Convert.ToInt32(e.PeriodSec * framesPerSecond);
            // Puts the current frame half a period in. A 10 s period at 25 frames/s is 250 frames,
            // so current frame 1000 gives from 875 and a second value of 875 + 300 = 1175. The
            // start is clamped to 0.
            int from = Math.Max(0, e.CurrentPosition - frames / 2);
            int count = from + Convert.ToInt32(frames * 1.2);
            r.FrameRange = new Range(from, count);
            CalcRelativeParameters(e, r);
            return r;
        }

        private double CalcFramesPerSecond(CalcChartPositionArgs e)
        {
            var v = CalcFramesPerSecond(e.SessionData);
            return v;
        }

        private double CalcFramesPerSecond(ISessionData c)
        {
            int lastFrame = c.FramesCount - 1;
            // With fewer than three frames there is no usable span, so 1 frame per second is
            // assumed. Otherwise 101 frames with the last at 4 s gives 100 / 4 = 25.
            if (lastFrame < 2)
                return 1;

            double time = c.GetTimeFromStart(lastFrame).TotalSeconds;
            return lastFrame / time;
        }

        private ChartPosition Calc_CalibrationData(CalcChartPositionArgs e)
        {
            var r = new ChartPosition(e.CurrentPosition, e.PeriodSec)
            {
                FrameRange = new Range(0, int.MaxValue)
            };

            double maxTime = e.ChartTimeFormulaArchive.GetMax();
            r.TimeRange = new RangeD(0, maxTime / 1000.0 + 1);
            r.VerticalLineTime = ((CalibrationFrame)e.SessionData.GetFrame(e.CurrentPosition)).Psi;
            return r;
        }

        private ChartPosition Calc_Play(CalcChartPositionArgs e)
        {
            var r = new ChartPosition(e.CurrentPosition, e.PeriodSec);
            double framesPerSecond = CalcFramesPerSecond(e);
            var frames = Convert.ToInt32(e.PeriodSec * framesPerSecond);
            // The current frame sits a full period after the start, for example 1000 − 250 = 750.
            int from = Math.Max(0, e.CurrentPosition - frames);
            int count = from + Convert.ToInt32(frames * 1.2);
            r.FrameRange = new Range(from, count);
            CalcRelativeParameters(e, r);
            return r;
        }

        private void CalcRelativeParameters(CalcChartPositionArgs e, ChartPosition r)
        {
            r.VerticalLineTime = e.SessionData.GetTimeFromStart(e.CurrentPosition).TotalSeconds;
            double frameBegin = e.SessionData.GetTimeFromStart(r.FrameRange.From).TotalSeconds;
            // The span is PeriodSec, or longer if the cursor lies beyond it, stretched by 10% so
            // the cursor stays inside. Start 30 s, cursor 40 s and period 10 s give 30 + 10 × 1.1
            // = 41; a cursor at 45 s gives 30 + 15 × 1.1 = 46.5.
            double triggeredTime = frameBegin + Math.Max(e.PeriodSec, r.VerticalLineTime - frameBegin) * 1.1;
            r.TimeRange = new RangeD(frameBegin, triggeredTime);
        }
    }
}
