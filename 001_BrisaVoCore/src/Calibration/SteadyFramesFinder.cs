/*
 * Finds ranges of frames where the signal is strong and its centre of gravity stays put. Both
 * public Find methods calculate the formula pack and read every frame up to its max frame number.
 * They then scan those frames for ranges; the boolean overload reports whether any range includes
 * the given frame. Thresholds come from the recording's frame rate and from its heaviest frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrisaVo.Core.Formula;
using BrisaVo.Core.Models;
using CalcFrame = BrisaVo.Core.Formula.Data.IFormulaFrame;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Calibration
{

    internal class SteadyFramesFinder : ISteadyFramesFinder
    {

        public SteadyFramesFinder() {}

        public IList<Range> Find(IFormulaPack formulaPack, IStructuredLogger log)
        {
            var ranges = Find1RangesFromFormula(formulaPack, log);
            return ranges;
        }

        public bool Find(IFormulaPack formulaPack, int frameNoToCheck, IStructuredLogger log)
        {
            formulaPack.Calc();
            var ranges = Find1RangesFromFormula(formulaPack, log);
            var result = ranges.Any(x => x.HasInclude(frameNoToCheck));
            return result;
        }

        private IList<Range> Find1RangesFromFormula(IFormulaPack formulaPack, IStructuredLogger log)
        {
            formulaPack.Calc();
            var count = formulaPack.GetMaxFrameNo();
            var calcFrames = formulaPack.Get(new Range(0, count)).ToArray();
            var resultRanges = Find(calcFrames, log);
            return resultRanges;
        }

        private IList<Range> Find(CalcFrame[] srcFrames, IStructuredLogger log)
        {
            var result = new List<Range>();
            // Fewer than 100 frames gives an empty list without scanning.
            if (srcFrames.Length < 100)
                return result;

            var goodWeights = GetGoodWeights(srcFrames);

            // The largest good weight is used twice below: as the first frame scanned and as the
            // minimum range length. Example: at 50 frames per second the good weights are 2, 45,
            // 25 and 15, so the scan starts at frame 45 and a range must span more than 45 frames.
            var tempMinWeight = goodWeights.Max();
            var maxWeight = srcFrames.Max(x => x.Slices[0].Weight);
                  
            // Frames weigh too little when below a quarter of the heaviest first slice, but never
            // below 10. Example: a maximum of 200 gives 50, and a maximum of 30 gives 10.
            double min = maxWeight * 0.25;
            min = Math.Max(min, 10);
                
            log.Log("Критерии отбора:");
            log.SubLog("Хорошее значение сумм весов кадра: " + string.Join(", ", goodWeights));
            log.SubLog(
                 string.Format(
                    "Количество всего кадров: {0}, среднее значение весов кадра: {1}, выброшено слабо заряженные: {2}.",
                    srcFrames.Length,
                    maxWeight,
                    min
                )
           );
            //ищем непрерывные интервалы, в которых есть хорошие кадры и нет резких смещений
            int frameFirstNoOfRange = -1;
            var lastMh = srcFrames.Length - 1;
            for(var mh = tempMinWeight; mh < lastMh; mh++)
            {
                // A weak frame ends the open range without saving it.
                if (srcFrames[mh].Slices[0].Weight < min)
                {
                    frameFirstNoOfRange = -1;
                    continue;
                }

                var currentCog = srcFrames[mh].Cog;
                if (frameFirstNoOfRange == -1)
                    frameFirstNoOfRange = mh;

                // Each frame is compared with the first frame of the open range, not with its
                // neighbour, so slow drift also ends a range once it exceeds 0.7.
                var nextCog = srcFrames[frameFirstNoOfRange].Cog;

                // A range is also closed at frame indices equal to any good-weight value.
                bool isMoved = IsCogsMoved(currentCog, nextCog)
                         || goodWeights.Any(x => x == mh);
                if (isMoved)
                {
                    // A closed range is kept only if longer than the largest good weight; the
                    // frame that closed it does not start the next range.
                    if (frameFirstNoOfRange > -1 && mh - frameFirstNoOfRange > tempMinWeight)
                        result.Add(new Range(frameFirstNoOfRange, mh));
                    frameFirstNoOfRange = -1;
                    continue;
                }
            }

            // The loop stops before the last frame, so a range still open at the end is closed
            // here at the last index.
            if (frameFirstNoOfRange > -1 && lastMh - frameFirstNoOfRange > tempMinWeight)
                result.Add(new Range(frameFirstNoOfRange, lastMh)); 
             
            return result;
        }

        private int[] GetGoodWeights(CalcFrame[] srcFrames)
        {
            //мягкое ограничение
            double totalFramesPerSecond = GetTotalFramesPerSecond(srcFrames);
            // 2 is always included and positive, so the Max call in Find always has a value.
            var result = new List<int> { 2 };
            double[] percents = { 0.9, 0.5, 0.3 };
            foreach (var percent in percents)
            {
                // Convert.ToInt32 rounds to the nearest integer; at 50 fps this gives 45, 25 and
                // 15.
                var goodWeight = Convert.ToInt32(totalFramesPerSecond * percent);
                result.Add(goodWeight);
            }

            int[] goodWeights = result
                .Distinct()
                .Where(x => x > 0)
                .ToArray();

            return goodWeights;
        }

        private double GetTotalFramesPerSecond(CalcFrame[] srcFrames)
        {
            double totalDelta = srcFrames[srcFrames.Length - 1].SessionTime - srcFrames[0].SessionTime;
            // Example: 1001 frames spanning 20 seconds of session time give 1000 / 20 = 50 frames
            // per second. Equal first and last times make this infinite, and the Convert.ToInt32
            // call in GetGoodWeights then throws.
            double totalFramesPerSecond = (srcFrames.Length - 1) / totalDelta;
            return totalFramesPerSecond;
        }

        private bool IsCogsMoved(PointD currentCog, PointD prevCog)
        {
            // A shift of more than 0.7 on either axis alone counts as movement.
            var result = Math.Abs(currentCog.X - prevCog.X) > 0.7
                         ||
                         Math.Abs(currentCog.Y - prevCog.Y) > 0.7;
            return result;
        }

    }

}
