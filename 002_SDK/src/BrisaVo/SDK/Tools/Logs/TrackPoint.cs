/*
 * Counts Start calls and totals time over all Start and Stop pairs on one stopwatch, while Stop
 * tracks the longest single run; reports give the rate and the longest run.
 */
using System;
using System.Diagnostics;

namespace BrisaVo.SDK.Tools.Logs
{
    internal class TrackPoint
    {
        private readonly Stopwatch stopwatch = new Stopwatch();
        private long lastTicks;
        private long maxTicks;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int count;

        public TrackPoint()
        {
        }

        public int Count
        {
            get { return count; }
        }

        private void SetCount(int value)
        {
            count = value;
        }

        public void Start()
        {
            var count = Count;
            SetCount(count + 1);
            stopwatch.Start();
        }

        public void Stop()
        {
            stopwatch.Stop();

            // lastTicks is the total at the previous Stop, so diff is this run alone: totals of
            // 100, 250 and 300 ticks give 100, 150 and 50, and maxTicks ends at 150.
            var diff = stopwatch.ElapsedTicks - lastTicks;

            if (diff > maxTicks)
                maxTicks = diff;

            lastTicks = stopwatch.ElapsedTicks;
        }

        public double GetCountPerSecond()
        {
            double time = stopwatch.Elapsed.TotalSeconds;

            // With zero elapsed time, the double division gives NaN when there were no calls and
            // Infinity otherwise.
            var result = Count/time;
            return result;
        }

        public string GetFullReport()
        {
            double maxSeconds = TimeSpan.FromTicks(maxTicks).TotalSeconds;

            var result = string.Format("{0} in {1}s = {2} c/s, max = {3}s", Count,
                stopwatch.Elapsed.TotalSeconds, GetCountPerSecond(), maxSeconds);

            return result;
        }

        public void Reset()
        {
            SetCount(0);
            stopwatch.Reset();
        }
    }
}
