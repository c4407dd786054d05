/*
 * Declares building a calibration set around a single sensor calibration.
 */
using BrisaVo.SDK.Calibration;

namespace BrisaVo.SDK.Api
{
    public interface ISensorCalibrationSetFactory
    {
        ISensorCalibrationSet Create(ISensorCalibration calibration);
    }
}
