/*
 * Builds the text commands sent to a device and maps received command names back to PacketType
 * values. Some names are literals here and others come from StringPool. ParseModeName reuses the
 * stream start and stop labels, so building and parsing use the same strings.
 */
using System;
using System.Text;
using BrisaVo.SDK;

internal static partial class ModeStringCodec
{
    public static string WithPrefix(string parameter)
    {
        string request = "setPara " + parameter;
        return request;
    }

    /// <summary>
    /// Joins name, bit mask, remote port and packet length with commas; for example, Processed, 3,
    /// 5000, 1024 gives "vidInitN,3,5000,1024". Any other mode throws ArgumentOutOfRangeException.
    /// </summary>
    public static string FormatUdpMode(UdpStreamingMode mode, int streamingModeBitMask, long remotePort, int framePacketByteLength)
    {
        string name;
        switch (mode)
        {
            case UdpStreamingMode.Unprocessed:
                name = "vidInit";
                break;
            case UdpStreamingMode.Processed:
                name = "vidInitN";
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(mode));
        }
        string value = name + ',' + streamingModeBitMask + ',' + remotePort + ',' + framePacketByteLength;
        return value;
    }

    public static string GetBaseLabel()
    {
        const string request = "startStream";
        return request;
    }

    public static string GetAlternateLabel()
    {
        const string request = "stopStream";
        return request;
    }

    public static string FormatOptionalIndex(int? index)
    {
        // With no index the request is "setPara wP"; index 2 gives "setPara wP,2".
        string request = "setPara wP";

        if (index.HasValue)
        {
            request = request + ',' + index.Value;
        }

        return request;
    }

    public static PacketType ParseModeName(string name)
    {
        // Checks run in order and the first match wins. Only the parameter check is a prefix
        // match, so "setPara wP,2" is a Parameter packet; every other name needs an exact match or
        // falls through to Unknown.
        if (name == "vidInitN" || name == "vidInit")
            return PacketType.StreamInit;
        if (name == StringPool.GetString(-854583703))
            return PacketType.Acknowledge;
        if (name == StringPool.GetString(-854583706))
            return PacketType.Status;
        if (name.StartsWith("setPara wP"))
            return PacketType.Parameter;
        if (name == StringPool.GetString(-854583730))
            return PacketType.Frame;
        if (name == StringPool.GetString(-854583722))
            return PacketType.Error;
        if (name == StringPool.GetString(-854583749))
            return PacketType.Info;
        if (name == GetAlternateLabel())
            return PacketType.StreamStop;
        if (name == GetBaseLabel())
            return PacketType.StreamStart;
        return PacketType.Unknown;
    }

    public static PacketType ParseModeBytes(byte[] data)
    {
        // Decodes the whole array as ASCII, so trailing bytes such as a line ending prevent an
        // exact match.
        PacketType packetType = ParseModeName(Encoding.ASCII.GetString(data));
        return packetType;
    }

    public static string GetRootLabel()
    {
        return StringPool.GetString(-854583807);
    }
}
