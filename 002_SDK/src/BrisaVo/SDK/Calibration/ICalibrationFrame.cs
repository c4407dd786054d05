using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Calibration
{
    /// <summary>
    /// A frame recorded at a known pressure for a calibration.
    /// </summary>
    public interface ICalibrationFrame : IDataFrame
    {
        CalibrationFrameType Type { get; set; }

        double Psi { get; set; }

        double? CreepTargetPsi { get; set; }
    }
}
