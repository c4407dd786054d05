using BrisaVo.Core.Masks;
using BrisaVo.Core.Models;
using ZedGraph;

namespace BrisaVo.Core.Painters.Charts
{
    /// <summary>
    /// Adds the curve of one mask over a frame range to the pane (older chart painter).
    /// </summary>
    internal interface IChartLineDrawer
    {
        void Draw(DrawnMask mask, Range range, GraphPane pane);
    }
}
