using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Calibration
{
    /// <summary>
    /// Changes a frame in place.
    /// </summary>
    internal interface IFrameProcessor
    {
        void Process(IDataFrame frame);
    }
}
