/*
 * Bundles the inputs for working out a chart's position: the visible duration, the current frame,
 * the player status, a shift, the session data, a time formula archive, and the previous position.
 * It holds no logic. PeriodSec and CurrentPosition are second names that read and write the same
 * fields as VisibleDurationSec and CurrentFrameNo.
 */
using System.Diagnostics;
using BrisaVo.Core.Formula.ChartTime;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.Core.Sessions;

namespace BrisaVo.Core.Painters.Charts
{
    public class CalcChartPositionArgs
    {
        /// <summary>
        /// Each of visibleDurationSec and currentFrameNo backs two properties, so a write through
        /// one name shows up through the other.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double visibleDurationSec;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int currentFrameNo;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PlayerStatus playerStatus;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int shift;

        /// <summary>
        /// ChartCalibrationRangeCalculator copies the current frame from these args but not this
        /// duration, which it derives from the data instead.
        /// </summary>
        public double VisibleDurationSec
        {
            get
            {
                return this.visibleDurationSec;
            }
            set
            {
                this.visibleDurationSec = value;
            }
        }

        public int CurrentFrameNo
        {
            get
            {
                return this.currentFrameNo;
            }
            set
            {
                this.currentFrameNo = value;
            }
        }

        public PlayerStatus PlayerStatus
        {
            get
            {
                return this.playerStatus;
            }
            set
            {
                this.playerStatus = value;
            }
        }

        public int Shift
        {
            get
            {
                return this.shift;
            }
            set
            {
                this.shift = value;
            }
        }

        /// <summary>
        /// The older chart painter's name for VisibleDurationSec.
        /// </summary>
        public double PeriodSec
        {
            get
            {
                // A write here changes VisibleDurationSec as well.
                return this.visibleDurationSec;
            }
            set
            {
                this.visibleDurationSec = value;
            }
        }

        /// <summary>
        /// The older chart painter's name for CurrentFrameNo.
        /// </summary>
        public int CurrentPosition
        {
            get
            {
                // A write here changes CurrentFrameNo as well.
                return this.currentFrameNo;
            }
            set
            {
                this.currentFrameNo = value;
            }
        }

        public ISessionData SessionData { get; set; }

        public ChartTimeFormulaArchive ChartTimeFormulaArchive { get; set; }

        /// <summary>
        /// The position of the previous redraw.
        /// </summary>
        public ChartPosition Old { get; set; }
    }
}
