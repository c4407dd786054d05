/*
 * A mutable gain and delay pair; Empty is the default value, with both zero.
 */
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Models
{
    public struct GainDelay
    {
        public int Gain { get; set; }
        public int Delay { get; set; }

        public static GainDelay Empty => new GainDelay();

        public override string ToString()
        {
            var result = $"Gain: {Gain}, Delay: {Delay}";

            return result;
        }
    }
}
