using System;

namespace BrisaVo.Core.ProgressControls
{
    /// <summary>
    /// Turns "item i of total" reports into whole percents from 0 to 100 and raises the
    /// notification each time the percent changes.
    /// </summary>
    public class PercentProgress : IProgressNotifier<int>
    {
        private int lastPercent = -1;

        public event Action<int> ProgressChangeNotification;

        public int StartValue => 0;

        public int EndValue => 100;

        /// <summary>
        /// current is zero-based, so the last of total items reports 100.
        /// </summary>
        public void Report(int current, int total)
        {
            var percent = total <= 0 ? EndValue : (current + 1) * EndValue / total;
            if (percent == lastPercent)
            {
                return;
            }
            lastPercent = percent;
            ProgressChangeNotification?.Invoke(percent);
        }
    }
}
