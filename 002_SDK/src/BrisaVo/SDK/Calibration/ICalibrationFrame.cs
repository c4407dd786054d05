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

        /// <summary>
        /// Whether the frame takes part (e.g. as the calibration's mask); every frame does unless
        /// it is switched off.
        /// </summary>
        bool Active { get; set; }

        /// <summary>
        /// True for a creep frame (recorded toward a creep target pressure), which is a point of
        /// the creep measurement rather than of the calibration curve.
        /// </summary>
        bool IsSpecialPoint { get; }
    }
}
