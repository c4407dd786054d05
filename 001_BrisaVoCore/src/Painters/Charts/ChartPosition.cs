/*
 * Holds the state of one chart view: a player position and period fixed at construction, plus a
 * frame range, a time range, a marker time and a centering flag set later. ChartPainter replaces
 * this object on each redraw with the calculator's result and reads the frame range for curves and
 * the time values for the axes.
 */
namespace BrisaVo.Core.Painters.Charts
{
    using Masks;
    using Models;
    
    public class ChartPosition
    {
        private Range frameRange;
 
        private RangeD timeRange;

        private double verticalLineTime;
        
        private readonly double periodSec;
        
        private readonly int position;
        
        private bool requireCenter;

        public ChartPosition(int position, double periodSec)
        {
            this.periodSec = periodSec;
            this.position = position;
        }
        
        public Range FrameRange
        {
            get => this.frameRange;
            set => this.frameRange = value;
        }
        
        public RangeD TimeRange
        {
            get => this.timeRange;
            set => this.timeRange = value;
        }
        
        public double VerticalLineTime
        {
            get => this.verticalLineTime;
            set => this.verticalLineTime = value;
        }
        
        public double PeriodSec => this.periodSec;
        
        public int Position => this.position;
        
        /// <summary>
        /// ChartPainter sets this in place from the wheel handler, before the object is passed as
        /// the old position.
        /// </summary>
        public bool RequireCenter
        {
            get => this.requireCenter;
            set => this.requireCenter = value;
        }
    }
}
