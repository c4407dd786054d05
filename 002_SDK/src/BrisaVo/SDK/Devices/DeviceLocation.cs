/*
 * Identifies a device by its port plus, optionally, its serial number, firmware version and
 * product id. It has value equality, so instances can be compared or used as dictionary keys.
 * Equality and hashing use port, serial number and firmware version only; ProductId does not take
 * part.
 */
using System;
using BrisaVo.SDK.Api;

namespace BrisaVo.SDK.Devices
{
    public class DeviceLocation
    {
        private readonly string port;
        private readonly SerialNumber serialNumber;
        private readonly string firmwareVersion;
        private readonly int productId;

        /// <summary>
        /// The port-only form leaves serial number and firmware version null and product id zero.
        /// </summary>
        public DeviceLocation(string port)
        {
            this.port = port;
        }

        public DeviceLocation(string port, string sn, string firmwareVersion, int productId = 0) : this(port)
        {
            // The serial number text is turned into a SerialNumber here, at construction.
            serialNumber = SerialNumber.Parse(sn);
            this.firmwareVersion = firmwareVersion;
            this.productId = productId;
        }

        public string Port
        {
            get { return port; }
        }

        public SerialNumber SerialNumber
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
        }

        public override string ToString()
        {
            // Shows the port and serial number only.
            var result = $"Порт:{Port}; СН:{SerialNumber}";
            return result;
        }

        protected bool Equals(DeviceLocation other)
        {
            return string.Equals(Port, other.Port) && object.Equals(SerialNumber, other.SerialNumber) && string.Equals(FirmwareVersion, other.FirmwareVersion);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires an exact type match, so a subclass instance never equals a base-class
            // instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((DeviceLocation)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (Port != null ? Port.GetHashCode() : 0);
                // Combines the same three fields as Equals with the usual 397 multiplier;
                // unchecked lets the multiplication wrap instead of throwing.
                hashCode = (hashCode * 397) ^ SerialNumber.GetHashCode();
                hashCode = (hashCode * 397) ^ (FirmwareVersion != null ? FirmwareVersion.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
