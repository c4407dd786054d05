using BrisaVo.SDK.Calibration;
using System.Collections.Generic;

namespace BrisaVo.Core.Calibration
{
    /// <summary>
    /// Makes calibration components from calibration frames.
    /// </summary>
    public static class CalibrationComponentFactory
    {
        public static ICalibrationComponent Create(IEnumerable<ICalibrationFrame> frames)
        {
            return new CalibrationComponent(frames);
        }
    }
}
