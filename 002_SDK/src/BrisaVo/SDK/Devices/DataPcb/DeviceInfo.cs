/*
 * Describes a connected device: serial number and firmware version are fixed at construction,
 * while product id and ParameterB can be changed afterwards through their setters.
 */
using BrisaVo.SDK.Api;

namespace BrisaVo.SDK.Devices.DataPcb
{
    public class DeviceInfo : IDeviceInfo
    {
        private readonly string serialNumber;
        private readonly string firmwareVersion;
        private int productId;
        private int parameterB;

        public DeviceInfo(
            string serialNumber,
            string firmwareVersion,
            int productId = 0,
            int parameterB = 0)
        {
            this.serialNumber = serialNumber;
            this.firmwareVersion = firmwareVersion;
            // Assigned through the properties; the optional arguments default both to zero.
            ProductId = productId;
            ParameterB = parameterB;
        }

        public string SerialNumber
        {
            get { return serialNumber; }
        }

        public string FirmwareVersion
        {
            get { return firmwareVersion; }
        }

        public int ProductId
        {
            get { return productId; }
            set { productId = value; }
        }

        public int ParameterB
        {
            get { return parameterB; }
            set { parameterB = value; }
        }

        /// <summary>
        /// Returns a new placeholder instance on each call, with empty strings and zero numbers, so
        /// a caller may change its mutable properties without affecting others.
        /// </summary>
        public static DeviceInfo Empty()
        {
            var result = new DeviceInfo(string.Empty, string.Empty, 0, 0);
            return result;
        }
    }
}
