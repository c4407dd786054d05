namespace BrisaVo.SDK
{
    using System.Text;

    /// <summary>
    /// Reads the error fields of a network plate's data packet.
    /// </summary>
    static class NetworkDeviceErrorChecker
    {
        /// <summary>
        /// A non-zero error code means the plate refuses this client.
        /// </summary>
        public static bool IsCriticalError(byte errorCode)
        {
            return errorCode != 0;
        }

        public static string ProcessExtendedError(byte extendedErrorCode, byte[] message)
        {
            return $"Device error {extendedErrorCode}: {Encoding.ASCII.GetString(message)}";
        }
    }
}
