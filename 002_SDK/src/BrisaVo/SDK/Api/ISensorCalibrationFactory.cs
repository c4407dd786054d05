/*
 * Declares building one sensor calibration from a sequence of calibration frames.
 */
using System.Collections.Generic;
using BrisaVo.SDK.Calibration;

namespace BrisaVo.SDK.Api
{
    public interface ISensorCalibrationFactory
    {
        ISensorCalibration Create(IEnumerable<ICalibrationFrame> frames);
    }
}
