/*
 * Builds a synthetic frame for time zero by extrapolating each pixel from the first frame and the
 * frames nearest 1.5 and 2 times its time. The public Calculate looks up those two frames and
 * clones the first frame's data as the output. The private Calculate then overwrites every pixel
 * with the extrapolated value.
 */
using System.Collections.Generic;
using System.Linq;

using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Calibration.Creep.SourceCreators
{
    internal class CreepZeroFrameCalculator
    {
        private readonly CreepFrameFinder _creepFrameFinder;

        public CreepZeroFrameCalculator()
        {
            _creepFrameFinder = new CreepFrameFinder();
        }

        /// <summary>
        /// orderedFrames must be non-empty, and the first frame's Time is the base. The result is a
        /// new CreepCalibrationFrame whose Frame is the clone cast back to CalibrationFrame; its
        /// Time is not set here.
        /// </summary>
        public CreepCalibrationFrame Calculate(IList<CreepCalibrationFrame> orderedFrames)
        {
            var firstFrame = orderedFrames.First();
            var secondFrame = _creepFrameFinder.FindClosestByTime(orderedFrames, firstFrame.Time * 1.5).Frame;
            var thirdFrame = _creepFrameFinder.FindClosestByTime(orderedFrames, firstFrame.Time * 2).Frame;

            IDataFrame resultFrame = firstFrame.Frame.Clone();
            Calculate(resultFrame, firstFrame.Frame, secondFrame, thirdFrame);
            var result = new CreepCalibrationFrame { Frame = (CalibrationFrame)resultFrame };

            return result;
        }

        /// <summary>
        /// All four frames are read as ushort pixel frames, and the loops use the result's Width
        /// and Height, so the three sources must be at least that large.
        /// </summary>
        private void Calculate(IDataFrame result, IDataFrame frame1, IDataFrame frame2, IDataFrame frame3)
        {
            for (var x = 0; x < result.Width; x++)
            {
                for (var y = 0; y < result.Height; y++)
                {
                    // A quadratic through times t, 1.5t and 2t, evaluated at time 0. For example,
                    // 100, 90 and 85 give 600-720+255 = 135. Results outside 0..65535 are
                    // clamped to that range.
                    var value = ((IFrame<ushort>)frame1).Get(x, y) * 6 + 3 * ((IFrame<ushort>)frame3).Get(x, y) - 8 * ((IFrame<ushort>)frame2).Get(x, y);
                    ((IFrame<ushort>)result).Set(x, y, System.Convert.ToUInt16(System.Math.Min(System.Math.Max(value, 0), (int)ushort.MaxValue)));
                }
            }
        }
    }
}
