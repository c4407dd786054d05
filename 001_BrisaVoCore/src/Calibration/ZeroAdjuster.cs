/*
 * Rebuilds the zero-pressure first frame point by point and raises points where an adjuster pair
 * predicts a higher start. Each unmasked point is extrapolated to zero pressure from frames 1 to 3
 * and then compared with a test value; when the test is higher, the lower frames in the passed
 * list are bent in place.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BrisaVo.SDK;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Calibration.Sensor;
using BrisaVo.SDK.Extensions;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Calibration
{
    /// <summary>
    /// Provides functionality to adjust the zero mode error.
    /// </summary>
    internal class ZeroAdjuster
    {
        public ZeroAdjuster()
        {
        }

        #region Methods

        public AdjustZeroResult Adjust(CalibrationPair adjusterFrame, FrameMask zeroFrame, List<CalibrationFrame> frames)
        {
            var fixedCount = 0;

            // Needs four or more frames with distinct Psi at indices 1 to 3; the new frame starts
            // all zero, so masked-out points stay zero.
            var firstFrame = frames.First();

            var newFirstFrame = new CalibrationFrame(firstFrame.Size, new ushort[firstFrame.Size.Capacity()], firstFrame.Scale, firstFrame.Type, 0, firstFrame.GainDelay)
            {
                TimeStamp = firstFrame.TimeStamp, Units = firstFrame.Units
            };
            
            var size = frames.First().Size;

            for (var y = 0; y < size.Height; y++)
            {
                for (var x = 0; x < size.Width; x++)
                {
                    var p = new Point(x, y);
                    
                    if (zeroFrame != null && !zeroFrame.Get(p))
                    {
                        continue;
                    }

                    //do our best trying to create the zero frame
                    var newValue = frames[1].Get(p) * frames[2].Psi * frames[3].Psi / ((frames[1].Psi - frames[2].Psi) * (frames[1].Psi - frames[3].Psi)) +
                        frames[3].Get(p) * frames[1].Psi * frames[2].Psi / ((frames[3].Psi - frames[2].Psi) * (frames[3].Psi - frames[1].Psi)) +
                            frames[2].Get(p) * frames[1].Psi * frames[3].Psi / ((frames[2].Psi - frames[1].Psi) * (frames[2].Psi - frames[3].Psi));
                    
                    // The sum above is the Lagrange quadratic through frames 1 to 3, evaluated at
                    // Psi 0: with Psi 10, 20 and 30 and values 100, 200 and 300, the terms are
                    // 300, -600 and 300, which gives 0.
                    newFirstFrame.Set(p, newValue.ToUShort());
                    
                    // The test value is the adjuster reading plus 30 percent of the rise from
                    // frame 0 to frame 1, for example 50 + (120 - 100) * 0.3 = 56.
                    var newTestFrameValue = (adjusterFrame.Get(p) + (frames[1].Get(p) - frames[0].Get(p)) * 0.3).ToUShort();

                    if (newTestFrameValue <= newValue)
                    {
                        continue;
                    }

                    fixedCount++;
                    
                    // The first step d whose mark (2/3 of frame d+1 plus 1/3 of frame d) exceeds
                    // the test is used; if no step qualifies, the point still counts as fixed but
                    // keeps its extrapolated value.
                    for (var d = 0; d < frames.Count - 1; d++)
                    {
                        if (newTestFrameValue >= 0.66666666666666663 * frames[d + 1].Get(p) + 0.33333333333333331 * frames[d].Get(p))
                        {
                            continue;
                        }
                    
                        newFirstFrame.Set(p, newTestFrameValue);
                            
                        // Frames 1 to d move onto the straight line running from the test value at
                        // Psi 0 to frame d+1 at its Psi.
                        for (var i = 1; i <= d; i++)
                        {
                            var tmpYValue = newTestFrameValue + (frames[d + 1].Get(p) - newTestFrameValue) / frames[d + 1].Psi * frames[i].Psi;
                            frames[i].Set(p, tmpYValue.ToUShort());
                        }
                    
                        break;
                    }
                }
            }
            
            var result = new AdjustZeroResult
                          {
                            FixedCount = fixedCount,
                            FixedPercentage = (double)fixedCount * 100 / size.Capacity(),
                            NewFirstFrame = newFirstFrame
                          };

            return result;
        }
        
        #endregion
    }
}
