using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Formula.Cog
{
    /// <summary>
    /// Centre of gravity of a frame in sensel coordinates: the pressure-weighted mean of the
    /// sensel positions inside the mask.
    /// </summary>
    public class CogCalculator
    {
        /// <summary>
        /// A null mask takes the whole frame; with no pressure both coordinates are NaN.
        /// </summary>
        public PointD Calc(IDataFrame frame, FrameMask mask)
        {
            double sum = 0;
            double sumX = 0;
            double sumY = 0;
            for (int y = 0; y < frame.Height; y++)
            {
                for (int x = 0; x < frame.Width; x++)
                {
                    if (mask != null && !mask.Get(x, y))
                    {
                        continue;
                    }
                    double value = frame.Get(x, y);
                    sum += value;
                    sumX += value * x;
                    sumY += value * y;
                }
            }
            return new PointD(sumX / sum, sumY / sum);
        }
    }
}
