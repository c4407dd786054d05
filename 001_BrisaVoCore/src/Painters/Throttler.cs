using System;
using System.Threading;

namespace BrisaVo.Core.Painters
{
    /// <summary>
    /// Runs an action at most once per period: the first event of a burst arms a timer, and the
    /// action runs (on a thread-pool thread) when it fires, however many events came meanwhile.
    /// </summary>
    internal class Throttler
    {
        private readonly Action action;
        private readonly int periodMs;
        private readonly object lockObject = new object();
        private Timer timer;

        private Throttler(Action action, int periodMs)
        {
            this.action = action;
            this.periodMs = periodMs;
        }

        public static Throttler Create(Action action, int periodMs)
        {
            return new Throttler(action, periodMs);
        }

        public void HandleEvent()
        {
            lock (lockObject)
            {
                if (timer != null)
                {
                    return;
                }
                timer = new Timer(OnTimer, null, periodMs, Timeout.Infinite);
            }
        }

        private void OnTimer(object state)
        {
            lock (lockObject)
            {
                timer.Dispose();
                timer = null;
            }
            action();
        }
    }
}
