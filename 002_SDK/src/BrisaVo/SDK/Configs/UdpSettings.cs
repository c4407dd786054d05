/*
 * Mutable holder for UDP transport values with built-in defaults; the setters accept any integer
 * without checking it.
 */
namespace BrisaVo.SDK.Configs
{
    public class UdpSettings
    {
        /// <summary>
        /// Defaults are a payload of 32, port 5000, a timeout of 700 and one second allowed since
        /// the last receive; units other than seconds are not stated here.
        /// </summary>
        private int packetPayload = 32;

        private int streamControlPort = 5000;

        private int connectionTimeout = 700;

        private int allowedDelayFromLastReceivedInSeconds = 1;

        public int PacketPayload
        {
            get { return packetPayload; }
            set { packetPayload = value; }
        }

        public int StreamControlPort
        {
            get { return streamControlPort; }
            set { streamControlPort = value; }
        }

        public int ConnectionTimeout
        {
            get { return connectionTimeout; }
            set { connectionTimeout = value; }
        }

        public int AllowedDelayFromLastReceivedInSeconds
        {
            get { return allowedDelayFromLastReceivedInSeconds; }
            set { allowedDelayFromLastReceivedInSeconds = value; }
        }
    }
}
