using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Calibration
{
    /// <summary>
    /// The electronics' calibration: raw readings to µS, then the line adjustment.
    /// </summary>
    public interface IBoxCalibration
    {
        string Name { get; }

        void SaveToCsv(string filename);

        void ConvertRawToUs(IDataFrame frame);

        void AdjustLine(IDataFrame frame, TransformationMask mask, Mmode mode);

        void Calibrate(IDataFrame frame, TransformationMask mask, Mmode mode);
    }
}
