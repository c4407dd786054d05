/*
 * Wraps a CalibrationFrame with its creep data: time, creep factor, slope, smoothed average and a
 * rescaled average. Only the rescaled average is computed here, from the wrapped frame's masked
 * average and scale; the others are plain settable properties. The backing fields are hidden from
 * the debugger so it shows only the properties.
 */
using System.Diagnostics;
using BrisaVo.SDK.Extensions;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Calibration.Creep.SourceCreators
{
     class CreepCalibrationFrame
     {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CalibrationFrame _frame;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _reScaledAverage;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _smoothAverage;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _slope;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double _time;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private float _creepFactor;
        public CalibrationFrame Frame
        {
            get => _frame;
            set => this._frame = value;
        }

        /// <summary>
        /// Read-only from outside; only CalcReScaledAverage sets it.
        /// </summary>
        public double ReScaledAverage=> _reScaledAverage;

        private void SetReScaledAverage(double value)
        {
            _reScaledAverage = value ;
        }

        public double SmoothAverage
        {
            get => _smoothAverage;
            set => _smoothAverage = value;
        }

        public double Slope
        {
            get => _slope;
            set => _slope = value;
        }

        public double Time
        {
            get => _time;
            set => _time = value;
        }

        public float CreepFactor
        {
            get => _creepFactor;
            set => _creepFactor = value;
        }

        /// <summary>
        /// Needs Frame set; stores the masked average times Frame.Scale, e.g. average 50 and scale
        /// 2 give 100.
        /// </summary>
        public void CalcReScaledAverage(FrameMask mask)
        {
            SetReScaledAverage(CalcAverage(mask,  true));
        }

        /// <summary>
        /// Returns the frame's masked average, multiplied by Frame.Scale only when rescale is true;
        /// AverageCreepCurveBuilder uses the unscaled form.
        /// </summary>
        public double CalcAverage(FrameMask mask , bool rescale=false)
        {
            var avg= Frame.GetAverage(mask);

            var returnObj = rescale ? avg * Frame.Scale:avg;
            return returnObj;
        }
    }
}
