/*
 * Decodes a hex memory string into a Memory, using the byte positions and sizes given by the
 * settings.
 */
using System.Globalization;

namespace BrisaVo.SDK.Devices.DataPcb
{
    public class MemoryParser
    {
        public MemoryParser()
        {
        }

        public static Memory Parse(string str, IMemorySettings memorySettings)
        {
            // Null, empty or whitespace input yields an all-zero Memory instead of an exception.
            if (string.IsNullOrWhiteSpace(str))
            {
                return new Memory(0, 0, 0, 0, 0);
            }

            // Positions and sizes are in bytes and each byte is two hex characters, so both are
            // doubled; e.g. position 1 and size 2 read characters 2 to 5. Input that is too short
            // makes Substring throw, and non-hex text makes int.Parse throw.
            int counter = int.Parse(str.Substring(memorySettings.CounterPosition * 2, memorySettings.CounterSize * 2), NumberStyles.HexNumber);
            int parameterA = int.Parse(str.Substring(memorySettings.ParameterAPosition * 2, memorySettings.ParameterASize * 2), NumberStyles.HexNumber);
            int parameterC = int.Parse(str.Substring(memorySettings.ParameterCPosition * 2, memorySettings.ParameterCSize * 2), NumberStyles.HexNumber);
            int parameterB = int.Parse(str.Substring(memorySettings.ParameterBPosition * 2, memorySettings.ParameterBSize * 2), NumberStyles.HexNumber);
            int reserve = int.Parse(str.Substring(memorySettings.ReservePosition * 2, memorySettings.ReserveSize * 2), NumberStyles.HexNumber);
            var memory = new Memory(parameterA, parameterC, counter, reserve, parameterB);
            return memory;
        }
    }
}
