/*
 * Classifies a port string as network or USB by whether it starts with the network IP prefix.
 */
namespace BrisaVo.SDK.Devices
{
    public class DevicePort
    {
        public DevicePort()
        {
        }
        
        /// <summary>
        /// Определим, является ли порт сетевым.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public static bool IsNetwork(string port)
        {
            bool result = StringExtensions.IsNotNullOrEmptyString(port) && port.StartsWith(ConnectionNames.CONST_NET_IP);
            return result;
        }

        public static bool IsUsbPort(string port)
        {
            // Any non-empty port without that prefix counts as USB; a null or empty port is
            // neither network nor USB.
            bool result = StringExtensions.IsNotNullOrEmptyString(port) && !port.StartsWith(ConnectionNames.CONST_NET_IP);
            return result;
        }
    }
}
