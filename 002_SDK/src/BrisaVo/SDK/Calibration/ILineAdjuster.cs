/*
 * Internal contract that adjusts a data frame, given a TransformationMask and an Mmode.
 */
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Calibration
{
    internal interface ILineAdjuster
    {
        void AdjustLine(IDataFrame frame, TransformationMask mask, Mmode mode);
    }
}
