/*
 * Holds three public timestamps. Construction puts PressureTime at DateTime.MinValue and
 * ReleaseTime one second later, so ReleaseTime starts out later.
 */
using System;

namespace BrisaVo.SDK.Creep
{
    internal class CreepTimer
    {
        public DateTime PressureTime;
        public DateTime ReleaseTime;
        public DateTime CreepEffectTime;
        public CreepTimer()
        {
            ReleaseTime = DateTime.MinValue.AddSeconds(1);
            PressureTime = DateTime.MinValue;
        }
    }
}
