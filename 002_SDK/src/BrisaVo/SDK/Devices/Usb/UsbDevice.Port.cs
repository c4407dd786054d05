using System;
using System.Threading;

namespace BrisaVo.SDK.Devices.Usb
{
    /// <summary>
    /// Writing commands to the board and reading its replies.
    /// </summary>
    public partial class UsbDevice
    {
        /// <summary>
        /// The bytes of one data request: frames per request times the frame's bytes.
        /// </summary>
        public int BufferedBytes => bytesPerRequest;

        public bool IsReady => port != null && port.IsOpen;

        private bool TrySend(string command)
        {
            try
            {
                port.Write(command);
                return true;
            }
            catch (Exception e)
            {
                LogBridge.LogWarningWithException(e, "TrySend");
                return false;
            }
        }

        private string TryReceiveMemory(string command)
        {
            port.Write(command);
            Thread.Sleep(defaultTimeout);
            return TryReceive();
        }

        /// <summary>
        /// Asks for the next frames when enabled; false when the request could not be sent.
        /// </summary>
        public bool RequestData(bool enabled)
        {
            return enabled && TrySend("Y\r\n");
        }
    }
}
