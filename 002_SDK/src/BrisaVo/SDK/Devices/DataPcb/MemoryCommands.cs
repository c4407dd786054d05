/*
 * Builds command strings for the device memory: a fixed get-memory command and the hex text for a
 * new counter value.
 */
using System;
using System.Linq;

namespace BrisaVo.SDK.Devices.DataPcb
{
    public class MemoryCommands
    {
        private static string cmd_GetMemory = "AB";

        /// <summary>
        /// Formats the value as upper-case hex padded to two digits per counter byte, then splits
        /// it into byte pairs and joins them again; e.g. 255 with CounterSize 2 gives "00FF".
        /// </summary>
        public static string SetCounterCommand(int counterValue, IMemorySettings memorySettings)
        {
            var counterSize = memorySettings.CounterSize;

            var counterAsStringLine = counterValue.ToString($"X{2*counterSize}");

            var bytes = Enumerable.Range(0, counterSize)
                .Select(i => counterAsStringLine.Substring(i * 2, 2))
                .ToArray();

            var returnValue = String.Join(string.Empty, bytes);
            return returnValue;
        }

        public static string GetMemoryCommand()
        {
            // Appends a fixed suffix to the command constant.
            string result = cmd_GetMemory + "ax";
            return result;
        }

        private static string ToString(int memoryValue, IMemorySettings memorySettings)
        {
            var size = memorySettings.ParameterASize;

            var counterAsStringLine = memoryValue.ToString($"X{2 * size}");

            var bytes = Enumerable.Range(0, size)
                .Select(i => counterAsStringLine.Substring(i * 2, 2))
                .ToArray();

            var returnValue = String.Join(string.Empty, bytes);
            return returnValue;
        }
    }
}
