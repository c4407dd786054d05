using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Formula.Data
{
    /// <summary>
    /// Formula results of one frame, with one slice per mask in mask order.
    /// </summary>
    public class FormulaFrame : IFormulaFrame
    {
        public FormulaFrame(int masksCount)
        {
            Slices = new FormulaMaskSlice[masksCount];
            for (int i = 0; i < masksCount; i++)
            {
                Slices[i] = new FormulaMaskSlice();
            }
        }

        public double SessionTime { get; set; }

        public PointD Cog { get; set; }

        public FormulaMaskSlice[] Slices { get; }

        /// <summary>
        /// Weight inside the full-frame mask.
        /// </summary>
        public double Value => Slices[0].Weight;
    }
}
