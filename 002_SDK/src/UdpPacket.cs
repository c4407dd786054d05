/*
 * Parses a received datagram into a fixed header and an optional payload. The header spans
 * SdkConfig.Udp.PacketPayload bytes: fields are read at fixed offsets, then the two-byte id string
 * and the payload length are checked. A nonzero error code on a packet with a payload throws,
 * using the payload as error detail.
 */
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Exceptions;
using System;
using System.Text;

internal sealed class UdpPacket
{
	public readonly uint sessionId;
	public readonly ushort totalLength;
	public readonly ushort payloadLength;
	public readonly ushort sequenceNumber;
	public readonly byte commandId;
	public readonly byte errorCode;
	public readonly ulong deviceTimestamp;
	public readonly byte[] payloadBytes;
	public readonly uint requestId;
	public readonly bool hasNoPayload;
	public readonly bool isAcknowledged;

	/// <summary>
	/// Used only for Empty. It stores its first argument as sessionId and marks the packet as
	/// having no payload.
	/// </summary>
	private UdpPacket(uint type, ulong timestamp)
	{
		sessionId = type;
		totalLength = sequenceNumber = payloadLength = 0;
		commandId = 0;
		deviceTimestamp = timestamp;
		payloadBytes = null;
		hasNoPayload = true;
	}

	public UdpPacket(byte[] data)
	{
		// This runs before any offset reads, so a short array fails with this exception instead of
		// an index error.
		if (data.Length < SdkConfig.Udp.PacketPayload)
		{
			throw new EldedexPacketReceivedException("ELDEDEX Packet is too small!");
		}

		sessionId = BitConverter.ToUInt32(data, 2);
		totalLength = BitConverter.ToUInt16(data, 6);
		payloadLength = BitConverter.ToUInt16(data, 8);
		sequenceNumber = BitConverter.ToUInt16(data, 10);
		commandId = data[12];
		errorCode = data[17];
		requestId = BitConverter.ToUInt32(data, 13);
		deviceTimestamp = BitConverter.ToUInt32(data, 24);

		if (Encoding.Default.GetString(data, 0, 2) != StringPool.GetString(-854585161))
			throw new EldedexPacketReceivedException("could not recognize id string! packet discarded.");

		// A datagram of exactly header length carries no payload, which skips the length and error
		// checks.
		hasNoPayload = data.Length == SdkConfig.Udp.PacketPayload;

		if (!hasNoPayload)
		{
			// The datagram must be exactly header plus payloadLength. For example, with
			// payloadLength 10 it must be 10 bytes longer than the header, and totalLength must be
			// at least 10.
			if (SdkConfig.Udp.PacketPayload + payloadLength != data.Length || totalLength < payloadLength)
			{
				throw new EldedexPacketReceivedException("packet too small! packet discarded.");
			}

			if (errorCode > 0)
			{
				var buffer = new byte[payloadLength];
				Array.Copy(data, SdkConfig.Udp.PacketPayload, buffer, 0, payloadLength);

				var error = MessageCodeExtensions.ToErrorString(errorCode, buffer);
				throw new EldedexPacketReceivedException(error);
			}

			payloadBytes = new byte[payloadLength];
			Array.Copy(data, SdkConfig.Udp.PacketPayload, payloadBytes, 0, payloadLength);
		}

		// isAcknowledged is set from commandId only, whether or not a payload exists.
		isAcknowledged = MessageCodeExtensions.IsEldedex(commandId);
	}

	public static readonly UdpPacket Empty = new UdpPacket(0U, 0);
}
