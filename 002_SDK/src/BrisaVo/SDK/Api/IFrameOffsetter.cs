using System.Drawing;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Api
{
    /// <summary>
    /// Cuts the region of a frame at an offset.
    /// </summary>
    public interface IFrameOffsetter
    {
        IDataFrame ApplyOffsetAndCut(IDataFrame frame, Point offset, Size size);
    }
}
