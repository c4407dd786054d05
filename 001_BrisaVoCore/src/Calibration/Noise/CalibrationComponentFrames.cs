using System.Collections.Generic;
using System.Linq;
using BrisaVo.SDK.Calibration;

namespace BrisaVo.Core.Calibration.Noise
{
    /// <summary>
    /// Splits a calibration component into the parts the noise fixers work on: the calibration
    /// curve (its zero frame first), the measured noise frame added for the fix, and the other
    /// frames (masks, area), which a fix carries over unchanged.
    /// </summary>
    internal static class CalibrationComponentFrames
    {
        private static readonly CalibrationFrameType[] NotCurveTypes =
        {
            CalibrationFrameType.Mask,
            CalibrationFrameType.Heal,
            CalibrationFrameType.Area,
            CalibrationFrameType.Perimeter,
            CalibrationFrameType.SESSION_NOISE_MARK
        };

        /// <summary>
        /// False for the masks, the area frame and the added noise frames.
        /// </summary>
        public static bool IsCurveFrame(ICalibrationFrame frame)
        {
            return !NotCurveTypes.Contains(frame.Type);
        }

        /// <summary>
        /// Copies of the curve frames by ascending Psi, so fixing them leaves the component as it
        /// was.
        /// </summary>
        public static IList<ICalibrationFrame> GetCurve(ICalibrationComponent component)
        {
            return component.GetFrames()
                .Where(IsCurveFrame)
                .OrderBy(f => f.Psi)
                .Select(f => (ICalibrationFrame)f.Clone())
                .ToList();
        }

        /// <summary>
        /// The noise frame added last, or null when none was added.
        /// </summary>
        public static ICalibrationFrame GetNoise(ICalibrationComponent component)
        {
            return component.GetFrames().LastOrDefault(f => f.Type == CalibrationFrameType.SESSION_NOISE_MARK);
        }

        /// <summary>
        /// A new component of the fixed curve and the component's frames that are neither curve
        /// nor noise.
        /// </summary>
        public static ICalibrationComponent Create(ICalibrationComponent component, IList<ICalibrationFrame> fixedCurve)
        {
            var others = component.GetFrames()
                .Where(f => !IsCurveFrame(f) && f.Type != CalibrationFrameType.SESSION_NOISE_MARK);
            return CalibrationComponentFactory.Create(fixedCurve.Concat(others));
        }
    }
}
