/*
 * Turns a sequence of calibration frames into creep frames. It picks a subrange according to the
 * configured frame-range mode and gives each kept frame a time in seconds. In the active and full
 * modes, SetThinStripValues must run first, because the searches read the ReScaledAverage and
 * SmoothAverage values it stores on the shared frame objects. FindStartActiveFrameIndex finds
 * where the active part begins, and FindStart then looks after it for the creep start. Times are
 * measured from a chosen reference frame, and in active mode CreepZeroFrameCalculator can prepend
 * a synthetic frame at time zero.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Extensions;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Calibration.Creep.SourceCreators
{
    internal class CreepFrameCreator
    {
        private readonly CreepZeroFrameCalculator _creepZeroFrameCalculator;

        public CreepFrameCreator()
        {
            _creepZeroFrameCalculator = new CreepZeroFrameCalculator();
        }

        /// <summary>
        /// The mode is compared as the integer string of the enum value, and any value other than
        /// Active or Full falls through to keeping every frame with times measured from frame 0.
        /// The wrapper list is new, but each CreepCalibrationFrame holds the original
        /// CalibrationFrame.
        /// </summary>
        public IList<CreepCalibrationFrame> Create(IList<CalibrationFrame> rawFrames, CreepConfig creepConfig)
        {
            var frames = rawFrames
                .Select(frame => new CreepCalibrationFrame { Frame = frame })
                .ToList();

            var isActiveFramesRange = creepConfig.CreepFrameRange == CreepFrameRange.Active.ToIntString();
            if (isActiveFramesRange)
            {
                return CreateActiveFramesRange(frames, creepConfig);
            }

            var isFullFramesRange = creepConfig.CreepFrameRange == CreepFrameRange.Full.ToIntString();
            if (isFullFramesRange)
            {
                return CreateFullActiveFramesRange(frames, creepConfig.ActiveMask);
            }

            return FullFramesRange(frames);
        }

        /// <summary>
        /// Times here are measured from the active-start frame rather than the creep start, so the
        /// first returned frame usually has a nonzero time, and the zero frame extrapolates back to
        /// that active start. Either search throws WarningException when it finds no active part or
        /// no creep start.
        /// </summary>
        private IList<CreepCalibrationFrame> CreateActiveFramesRange(IList<CreepCalibrationFrame> frames, CreepConfig creepConfig)
        {
            SetThinStripValues(frames, creepConfig.ActiveMask);
            var startActiveFrameIndex = FindStartActiveFrameIndex(frames);
            var startFrameIndex = FindStart(frames, startActiveFrameIndex);
            SetRescaledAverageAndHarmonicWith(frames, startActiveFrameIndex);

            var creepFrameRangeFrames = frames.Skip(startFrameIndex).ToList();
            // The 0.00001 tolerance treats a first time within ten microseconds of zero as already
            // zero, so no frame is added.
            var needCreateZeroFrame = creepConfig.ZeroFrame && Math.Abs(creepFrameRangeFrames.First().Time) > 0.00001;
            if (needCreateZeroFrame)
            {
                var zeroFrame = _creepZeroFrameCalculator.Calculate(creepFrameRangeFrames);
                creepFrameRangeFrames.Insert(0, zeroFrame);
            }

            return creepFrameRangeFrames;
        }

        /// <summary>
        /// Unlike active mode, the creep search starts one frame later, and times count from the
        /// creep-start frame itself, so the first returned frame always has time 0 and no zero
        /// frame is added.
        /// </summary>
        private IList<CreepCalibrationFrame> CreateFullActiveFramesRange(IList<CreepCalibrationFrame> frames, FrameMask frameMask)
        {
            SetThinStripValues(frames, frameMask);
            var startActiveFrameIndex = FindStartActiveFrameIndex(frames);
            var startFrameIndex = FindStart(frames, startActiveFrameIndex + 1);
            SetRescaledAverageAndHarmonicWith(frames, startFrameIndex);
            var creepFrameRangeFrames = frames.Skip(startFrameIndex).ToList();

            return creepFrameRangeFrames;
        }

        private IList<CreepCalibrationFrame> FullFramesRange(IList<CreepCalibrationFrame> frames)
        {
            SetRescaledAverageAndHarmonicWith(frames, 0);
            return frames;
        }

        /// <summary>
        /// Each frame first gets its masked ReScaledAverage. Then frames 1 to Count-2 get
        /// SmoothAverage and Slope from their neighbours, so the first and last frames never get
        /// those two values here. The loop must follow the first pass because it reads the
        /// neighbours' averages.
        /// </summary>
        private void SetThinStripValues(IList<CreepCalibrationFrame> frames, FrameMask mask)
        {
            frames.ForEachItem(frame => frame.CalcReScaledAverage(mask));

            for (var i = 1; i < frames.Count - 1; i++)
            {
                CalculateSmoothAverage(frames, i);
                SetSlope(frames, i);
            }
        }

        /// <summary>
        /// Only sets Time, as seconds elapsed since the frame at startIndex, for that frame and
        /// every later one; earlier frames keep their Time. For example, timestamps 10.0 s and 12.5
        /// s with a 10.0 s start give 0 and 2.5.
        /// </summary>
        private void SetRescaledAverageAndHarmonicWith(IList<CreepCalibrationFrame> frames, int startIndex)
        {
            var startTime = frames[startIndex].Frame.TimeStamp;
            foreach (var frame in frames.Skip(startIndex))
            {
                frame.Time = (frame.Frame.TimeStamp - startTime).TotalSeconds;
            }
        }

        /// <summary>
        /// Scans from one past the given index up to the second-to-last frame and returns the first
        /// index that IsCreepStart accepts.
        /// </summary>
        private int FindStart(IList<CreepCalibrationFrame> frames, int startActiveFrameIndex)
        {
            var i = startActiveFrameIndex + 1;
            while (i < frames.Count - 1)
            {
                if (IsCreepStart(frames, i))
                {
                    return i;
                }

                i++;
            }

            throw new WarningException("Указанный диапазон не содержит начала крипа.");
        }

        /// <summary>
        /// A creep start needs a negative SmoothAverage that is also the lowest within ten frames
        /// on each side. The next five rescaled averages must sum to at most 0.2 of the previous
        /// five, and the previous five must sum to more than 0.05 of the frame's own value. For
        /// example, a previous sum of 500, a next sum of 80 and a value of 200 give 0.16 and 2.5,
        /// so the frame is accepted.
        /// </summary>
        private bool IsCreepStart(IList<CreepCalibrationFrame> frames, int index)
        {
            var frame = frames[index];
            var averageNotLowerThenZero = frame.SmoothAverage >= 0;
            if (averageNotLowerThenZero)
            {
                return false;
            }

            var isLocalMinimum = SlopeIsLowerThenZero(frames, index);
            if (!isLocalMinimum)
            {
                return false;
            }

            var averageMonoIncreaseHolds = GetAfter(frames, index, 5).Sum(x => x.ReScaledAverage)
                                           / GetBefore(frames, index, 5).Sum(x => x.ReScaledAverage)
                                           > 0.2;
            if (averageMonoIncreaseHolds)
            {
                return false;
            }

            return (GetBefore(frames, index, 5).Sum(x => x.ReScaledAverage) / frame.ReScaledAverage) > 0.05;
        }

        /// <summary>
        /// Returns up to count frames just before index, dropping indices 0 and below, so the
        /// window is shorter near the start; for example, index 3 with count 5 gives frames 1 and
        /// 2.
        /// </summary>
        private IEnumerable<CreepCalibrationFrame> GetBefore(IList<CreepCalibrationFrame> frames, int index, int count)
        {
            return Enumerable.Range(index - count, count)
                             .Where(i => i > 0)
                             .Select(i => frames[i])
                             .ToList();
        }

        /// <summary>
        /// Returns up to count frames just after index, cut off at the end of the list.
        /// </summary>
        private IEnumerable<CreepCalibrationFrame> GetAfter(IList<CreepCalibrationFrame> frames, int index, int count)
        {
            return Enumerable.Range(index + 1, count)
                             .Where(i => i < frames.Count)
                             .Select(i => frames[i])
                             .ToList();
        }

        /// <summary>
        /// Returns the first index from 2 up to Count-2 where StartOfBoardingIsActive holds, and
        /// throws WarningException if there is none.
        /// </summary>
        private int FindStartActiveFrameIndex(IList<CreepCalibrationFrame> frames)
        {
            // Starts at 2, so the window before it holds frame 1 at least; frame 0 has no
            // SmoothAverage.
            var index = 2;
            while (index < frames.Count - 1)
            {
                if (StartOfBoardingIsActive(frames, index))
                {
                    return index;
                }

                index++;
            }

            throw new WarningException("Данные не содержат активной части");
        }

        /// <summary>
        /// Requires a SmoothAverage peak and a rescaled average five frames later that is more than
        /// 1.5 times the current one; for example, 100 then 160 gives 1.6 and passes. If fewer than
        /// five frames remain ahead, the frame does not match.
        /// </summary>
        private bool StartOfBoardingIsActive(IList<CreepCalibrationFrame> frames, int index)
        {
            if (!RectifiedAverageHasLocalMinimum(frames, index))
            {
                return false;
            }

            var rescaledAverage = frames[index].ReScaledAverage;
            var nextIndex = index + 5;
            if (nextIndex >= frames.Count)
            {
                return false;
            }

            var rescaledAfter = frames[nextIndex].ReScaledAverage;

            return (rescaledAfter / rescaledAverage) > 1.5;
        }

        /// <summary>
        /// True when the frame's SmoothAverage is at least as large as every value within ten
        /// frames on each side, which makes it a local peak; ties count.
        /// </summary>
        private bool RectifiedAverageHasLocalMinimum(IList<CreepCalibrationFrame> frames, int index)
        {
            var maxBefore = GetBefore(frames, index, 10).Max(x => x.SmoothAverage);
            var maxAfter = GetAfter(frames, index, 10).Max(x => x.SmoothAverage);
            var smoothAverage = frames[index].SmoothAverage;

            var isLocalMax = smoothAverage >= maxBefore && smoothAverage >= maxAfter;
            return isLocalMax;
        }

        /// <summary>
        /// True when SmoothAverage is no larger than any value within ten frames on each side,
        /// which makes it a local minimum; Slope is not consulted.
        /// </summary>
        private bool SlopeIsLowerThenZero(IList<CreepCalibrationFrame> frames, int index)
        {
            var minAverageBefore = GetBefore(frames, index, 10).Min(x => x.SmoothAverage);
            var minAverageAfter = GetAfter(frames, index, 10).Min(x => x.SmoothAverage);
            var average = frames[index].SmoothAverage;
            var averageIsLowerThenZero = average <= minAverageBefore && average <= minAverageAfter;

            return averageIsLowerThenZero;
        }

        /// <summary>
        /// Feeds the rescaled averages of the frame and its two neighbours to GetHarmonic, so each
        /// SmoothAverage depends on frames index-1 to index+1.
        /// </summary>
        private void CalculateSmoothAverage(IList<CreepCalibrationFrame> frames, int index)
        {
            var before = frames[index - 1];
            var frame = frames[index];
            var after = frames[index + 1];
            frame.SmoothAverage = GetHarmonic(before.ReScaledAverage, frame.ReScaledAverage, after.ReScaledAverage);
        }

        /// <summary>
        /// Slope is the backward difference of the rescaled averages.
        /// </summary>
        private void SetSlope(IList<CreepCalibrationFrame> frames, int index)
        {
            var before = frames[index - 1];
            var frame = frames[index];
            frame.Slope = frame.ReScaledAverage - before.ReScaledAverage;
        }

        /// <summary>
        /// With unit spacing, the first difference is (f3-f1)/2 and the second is f3+f1-2f2, so
        /// this is 125 times the curvature of a curve through the three points, positive where the
        /// middle value dips. For example, 10, 8 and 10 give 1000*4/(0+4)^1.5 = 500.
        /// </summary>
        private double GetHarmonic(double f1, double f2, double f3)
        {
            var square = Math.Pow(f3 - f1, 2) + 4;
            square = Math.Pow(square, 1.5);
            var harmonic = 1000 * (f3 + f1 - 2 * f2) / square;

            return harmonic;
        }
    }
}
