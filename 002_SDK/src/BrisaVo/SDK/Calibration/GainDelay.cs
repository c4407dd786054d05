/*
 * A mutable pair of integers, gain and delay. The backing fields are hidden from the debugger so
 * only the properties show, and ToString prints both values.
 */
using System;
using System.Diagnostics;

namespace BrisaVo.SDK.Calibration
{
    public struct GainDelay
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int gain;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int delay;

        public int Gain { get => gain; set => gain = value; }
        public int Delay { get => delay; set => delay = value; }

        public override string ToString()
        {
            string res = String.Format("Gain = {0}, Delay = {1}", this.Gain, this.Delay);
            return res;
        }
    }
}
