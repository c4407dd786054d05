using System.Collections.Generic;
using System.Drawing;

namespace BrisaVo.SDK.Calibration
{
    /// <summary>
    /// Several sensor calibrations, each at its place on a larger plate.
    /// </summary>
    public interface ISensorCalibrationSet : ISensorCalibration
    {
        IList<ISensorCalibration> Calibrations { get; }

        IList<Point> Locations { get; }

        void AddCalibration(ISensorCalibration calibration, Point location);
    }
}
