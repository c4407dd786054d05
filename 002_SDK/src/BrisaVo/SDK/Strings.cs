/*
 * Message format strings; {0} in InitingDeviceError takes the port.
 */
namespace BrisaVo.SDK
{
    /// <summary>
    /// Message texts.
    /// </summary>
    internal static class Strings
    {
        public const string InitingDeviceError = "Could not initialise the device on port {0}.";
    }
}
