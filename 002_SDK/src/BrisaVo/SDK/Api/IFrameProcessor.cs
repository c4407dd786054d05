using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Api
{
    /// <summary>
    /// Turns a raw frame into a calibrated one in place.
    /// </summary>
    public interface IFrameProcessor
    {
        void Process(IDataFrame frame);
    }
}
