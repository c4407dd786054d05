/*
 * Turns one raw UDP datagram from a device into read-only fields. The constructor reads the header
 * at fixed byte offsets, checks the "SH" identifier and the size fields, and copies out the
 * payload if one follows the header. A packet carrying an extended error code never becomes an
 * object: its payload is turned into a message by NetworkDeviceErrorChecker and thrown. A shared
 * EmptyPacket instance with all sizes zero and no payload is also provided.
 */
namespace BrisaVo.SDK
{
    using BrisaVo.SDK.Configs;
    using BrisaVo.SDK.Devices;
    using BrisaVo.SDK.Exceptions;
    using System;
    using System.Text;

    /// <summary>
    /// Represents a UDP packet received from a network device.
    /// </summary>
    class PacketReceived
    {
        /// <summary>
        /// Used only for the EmptyPacket sentinel: sizes and error code are zero, payload is null,
        /// IsEmptyPacket is true and IsCriticalError keeps its default of false.
        /// </summary>
        private PacketReceived(uint frame_number, ulong timestamp)
        {
            this.frame_number = frame_number;
            this.frame_size = this.payload_size = this.payload_offset = 0;
            this.error_code = 0;
            this.timestamp = timestamp;
            this.payload = null;
            IsEmptyPacket = true;
        }

        /// <summary>
        /// Parses the specified <see cref="System.Byte"/> array representing a BrisaVo packet.
        /// </summary>
        public PacketReceived(byte[] packetReceivedData)
        {
            // Config.Udp.PacketPayload is both the minimum datagram length and the offset where
            // the payload starts.
            if (packetReceivedData.Length < Config.Udp.PacketPayload)
            {
                throw new EldedexPacketReceivedException("Bad data fram with insuficient header size.");
            }

            // Header layout in BitConverter's host byte order: identifier at bytes 0-1, frame
            // number 2-5, frame size 6-7, payload size 8-9, payload offset 10-11, error code 12,
            // sent frame number 13-16, extended error code 17, timestamp 24-27. The timestamp is
            // read as 32 bits and widened to the 64-bit field.
            frame_number = BitConverter.ToUInt32(packetReceivedData, 2);
            frame_size = BitConverter.ToUInt16(packetReceivedData, 6);
            payload_size = BitConverter.ToUInt16(packetReceivedData, 8);
            payload_offset = BitConverter.ToUInt16(packetReceivedData, 10);
            error_code = packetReceivedData[12];
            extended_error_code = packetReceivedData[17];
            sent_frame_number = BitConverter.ToUInt32(packetReceivedData, 13);             
            timestamp = BitConverter.ToUInt32(packetReceivedData, 24);

            // The identifier is checked only after all header fields have been read, so a datagram
            // that is too short for those offsets fails in BitConverter before this check.
            var fileIdentifier = Encoding.Default.GetString(packetReceivedData, 0, 2);

            if (fileIdentifier != "SH")
            {
                throw new EldedexPacketReceivedException("Bad packet size.");
            }

            // A datagram exactly the header length counts as empty; it skips all payload checks
            // and leaves payload null.
            IsEmptyPacket = packetReceivedData.Length == Config.Udp.PacketPayload;

            if (!IsEmptyPacket)
            {
                // The datagram must be exactly header plus payload_size bytes, and payload_size
                // must not exceed frame_size; for example, payload_size 100 requires exactly
                // PacketPayload + 100 bytes.
                if (Config.Udp.PacketPayload + payload_size != packetReceivedData.Length || frame_size < payload_size)
                {
                    throw new EldedexPacketReceivedException("Bad data fram size area mismatch");
                }

                //If it is an error frame with an extended error message
                if (extended_error_code > 0)
                {
                    // The payload bytes are handed over as the raw error message, and the
                    // exception thrown next ends construction.
                    var errorMessage = new byte[payload_size];
                    Array.Copy(packetReceivedData, Config.Udp.PacketPayload, errorMessage, 0, payload_size);
                    var errorMessageString = NetworkDeviceErrorChecker.ProcessExtendedError(extended_error_code, errorMessage);
                    throw new EldedexPacketReceivedException(errorMessageString);
                }
                                
                payload = new byte[payload_size];

                Array.Copy(packetReceivedData, Config.Udp.PacketPayload, payload, 0, payload_size);
            }

            // Computed for empty and non-empty packets alike, from the basic error code only.
            IsCriticalError = NetworkDeviceErrorChecker.IsCriticalError(error_code);
        }
                
        /// <summary>
        /// One instance is shared by every caller; all its fields are readonly, so it cannot be
        /// changed.
        /// </summary>
        public static readonly PacketReceived EmptyPacket = new PacketReceived(0, 0);

        /// <summary>
        /// Every field is assigned only in a constructor; payload stays null for empty packets.
        /// </summary>
        public readonly UInt32 frame_number;
        public readonly UInt16 frame_size;
        public readonly UInt16 payload_size;
        public readonly UInt16 payload_offset;
        public readonly byte error_code;
        public readonly byte extended_error_code;
        public readonly UInt64 timestamp;
        public readonly byte[] payload;
        public readonly UInt32 sent_frame_number;
        public readonly bool IsEmptyPacket;
        public readonly bool IsCriticalError;
    }
}
