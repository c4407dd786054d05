/*
 * Builds a new zero-pressure calibration frame by comparing, at each sensel, a value interpolated
 * from the calibration frames with the measured zero value, and keeping the larger. Both Fix
 * overloads take the sensels to rework from the component's active mask. The second overload
 * widens that mask with the given log mask through FrameMask.Or. The zero value calculator is
 * resolved from the DI container, and the other helpers are created directly in the constructor.
 */
using System.Drawing;
using System.Linq;
using BrisaVo.Core.Calibration.Zero;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Extensions;
using System;
using System.Collections.Generic;

namespace BrisaVo.Core.Calibration.Noise
{
    internal partial class InterpolatedZeroNoiseFixer : INoiseFixer
    {
        private readonly bool isMweEnabled;

        private readonly InterpolatedZeroValueCalculator interpolatedZeroValueCalculator;

        private readonly ZeroHalfer zeroHalfer;

        private readonly CalibrationCurveFixer calibrationCurveFixer;

        private readonly ZeroFrameReplacer zeroFrameReplacer;

        private readonly NewZeroValueInsureLifter newZeroValueInsureLifter;

        public InterpolatedZeroNoiseFixer(bool isMweEnabled)
        {
            this.isMweEnabled = isMweEnabled;
            interpolatedZeroValueCalculator = Di.Get<InterpolatedZeroValueCalculator>();
            zeroHalfer = new ZeroHalfer();
            calibrationCurveFixer = new CalibrationCurveFixer();
            zeroFrameReplacer = new ZeroFrameReplacer();
            newZeroValueInsureLifter = new NewZeroValueInsureLifter();
        }

        public ICalibrationComponent Fix(ICalibrationComponent component)
        {
            FrameMask activeMask = component.GetActiveMask();
            ICalibrationComponent calibrationComponent = ApplyFix(component, activeMask);
            return calibrationComponent;
        }

        public ICalibrationComponent Fix(ICalibrationComponent component, FrameMask logMask)
        {
            FrameMask activeMask = FrameMask.Or(component.GetActiveMask(), logMask);
            ICalibrationComponent calibrationComponent = ApplyFix(component, activeMask);
            return calibrationComponent;
        }

        private ICalibrationFrame ApplyFix(IList<ICalibrationFrame> frames, ICalibrationFrame zeroFrame, FrameMask mask)
        {
            // The result starts as a clone of the first frame with Psi set to 0, so sensels
            // skipped by the mask keep the values of that clone.
            var calibrationFrame = (ICalibrationFrame)((IDataFrame)frames[0]).Clone();
            calibrationFrame.Psi = 0.0;
            var size = frames.First().Size;
            var point = new Point();
            for (point.Y = 0; point.Y < size.Height; point.Y++)
            {
                for (point.X = 0; point.X < size.Width; point.X++)
                {
                    // A null mask means every sensel is recalculated.
                    if (mask != null && !mask.Get(point))
                    {
                        continue;
                    }
                    
                    double calibrationValue = interpolatedZeroValueCalculator.Calc(frames, point);
                    ushort measuredZeroValue = zeroFrame.Get(point);
                    // Before the comparison, NewZeroValueInsureLifter may raise the measured zero
                    // value, based on the calibration frames at this sensel.
                    measuredZeroValue = newZeroValueInsureLifter.Lift(frames, point, measuredZeroValue);
                    
                    // The larger value wins: an interpolated 812.4 against a measured 820 writes
                    // 820, while 830.6 against 820 writes 830.6 converted with ToUShort.
                    calibrationValue = Math.Max(calibrationValue, measuredZeroValue);
                    
                    calibrationFrame.Set(point, calibrationValue.ToUShort());
                }
            }
            return calibrationFrame;
        }
    }
}
