/*
 * Mutable holder for one chart window. It stores the frames and session times that hold data, the
 * theoretical frame and time extent a full visible period would span, and the frame and period it
 * was computed for. ChartRangeCalculator.Calc updates a given instance in place and returns it, so
 * one object carries the window position from one redraw to the next.
 */
using System.Diagnostics;
using BrisaVo.Core.Models;

namespace BrisaVo.Core.Painters.Charts
{
    public class ChartRange
    {
        /// <summary>
        /// The backing fields are hidden from debugger variable windows, so each value appears
        /// once, through its property.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Range frameRange;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RangeD timeRange;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Range theorethicalRange;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private RangeD theorethicalTimeRange;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double visibleDurationSec;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int currentFrameNo;

        /// <summary>
        /// Only the frame and period are set here. All four ranges keep their default values until
        /// a Calc fills them.
        /// </summary>
        public ChartRange(int currentFrameNo, double visibleDurationSec)
        {
            VisibleDurationSec = visibleDurationSec;
            CurrentFrameNo = currentFrameNo;
        }

        public Range FrameRange
        {
            get { return frameRange; }
            set { frameRange = value; }
        }
        
        public RangeD TimeRange
        {
            get { return timeRange; }
            set { timeRange = value; }
        }
        public Range TheorethicalRange
        {
            get { return theorethicalRange; }
            set { theorethicalRange = value; }
        }
        public RangeD TheorethicalTimeRange
        {
            get { return theorethicalTimeRange; }
            set { theorethicalTimeRange = value; }
        }
        
        public double VisibleDurationSec
        {
            get { return visibleDurationSec; }
            set { visibleDurationSec = value; }
        }
        public int CurrentFrameNo
        {
            get { return currentFrameNo; }
            set { currentFrameNo = value; }
        }
    }
}
