using System.Linq;
using BrisaVo.Core.Formula.Cog;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.FrameStats
{
    public class FrameStatCalculator
    {
        /// <summary>
        /// A frame without pressure has no centre of gravity and no box, so those quadrants are
        /// split at the device centre too; their percents are NaN.
        /// </summary>
        public FrameStat Calc(IDataFrame frame)
        {
            var center = new PointD(frame.Width / 2.0, frame.Height / 2.0);
            bool hasPressure = frame.ToArray().Any(v => v > 0);

            var cogQuadrants = new FrameQuadrants(hasPressure ? new CogCalculator().Calc(frame, null) : center, frame);
            var boxQuadrants = hasPressure ? new FrameQuadrantsBox(frame) : new FrameQuadrants(center, frame);
            var deviceQuadrants = new FrameQuadrants(center, frame);
            return new FrameStat(cogQuadrants, boxQuadrants, deviceQuadrants);
        }

        /// <summary>
        /// Pressure is the frame value divided by the frame scale, summed over the mask.
        /// </summary>
        public MaskPressure GetTotalPressure(FrameMask mask, IDataFrame frame)
        {
            double pressure = 0;
            int senselCount = 0;
            for (int y = 0; y < frame.Height; y++)
            {
                for (int x = 0; x < frame.Width; x++)
                {
                    var value = frame.Get(x, y);
                    if (!mask.Get(x, y) || value == 0)
                    {
                        continue;
                    }
                    pressure += value / frame.Scale;
                    senselCount++;
                }
            }
            return new MaskPressure(pressure, senselCount);
        }
    }
}
