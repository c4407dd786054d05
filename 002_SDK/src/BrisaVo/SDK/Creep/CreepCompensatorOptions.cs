/*
 * Holds two integer settings: a maximum release time that defaults to 300 seconds and a check
 * frequency that defaults to 0 seconds.
 */
using System.Diagnostics;

namespace BrisaVo.SDK.Creep
{
    internal class CreepCompensatorOptions
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int maxReleaseTimeInSeconds;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int frequencyCheckInSeconds;

        public CreepCompensatorOptions()
        {
            MaxReleaseTimeInSeconds = 300;
            FrequencyCheckInSeconds = 0;
        }

        public int MaxReleaseTimeInSeconds
        {
            get
            {
                return maxReleaseTimeInSeconds;
            }
            set
            {
                maxReleaseTimeInSeconds = value;
            }
        }

        /// <summary>
        /// The setter does no range check, so zero or negative values pass through unchanged to any
        /// reader.
        /// </summary>
        public int FrequencyCheckInSeconds
        {
            get
            {
                return frequencyCheckInSeconds;
            }
            set
            {
                frequencyCheckInSeconds = value;
            }
        }
    }
}
