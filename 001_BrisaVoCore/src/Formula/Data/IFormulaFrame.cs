
using BrisaVo.SDK.Models;
namespace BrisaVo.Core.Formula.Data
{
    /// <summary>
    /// Formula results for one frame. Slices holds one entry per sensor mask.
    /// </summary>
    public interface IFormulaFrame
    {
        /// <summary>
        /// Time in seconds
        /// </summary>
        double SessionTime { get; set; }

        /// <summary>
        /// Center of Gravity
        /// </summary>
        PointD Cog { get; set; }

        /// <summary>
        /// Some bunch of values for different Sensor Masks
        /// </summary>
        FormulaMaskSlice[] Slices { get; }

        /// <summary>
        /// Weight inside the full-frame mask
        /// </summary>
        double Value { get; }
    }
}
