/*
 * Writes and reads objects in a framed binary form. Serialize puts a fixed two-byte header on the
 * stream and lets the writer chosen for the value write the body. Deserialize checks that header,
 * reads the type record that follows, and has the serializer for that type rebuild the object.
 */
using BrisaVo.SDK;
using BrisaVo.SDK.Serialization;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using BrisaVo.SDK.Models;
using System.Drawing;
using System.Linq;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Extensions;
using System.Net.Sockets;
using System.Net;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Calibration.Creep.Compensators;
using BrisaVo.SDK.Calibration.Sensor;
using System.IO;
using BrisaVo.SDK.Calibration.LineAdjustments;
using System.Net.NetworkInformation;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Tools;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

internal sealed class BinarySerializer : IBinarySerializer
{
    private static readonly byte[] HeaderBytes = new byte[] {

        87, 119
    }
    ;

    public BinarySerializer()
    {
    }

    public void Serialize(Stream stream, object value)
    {

        // The header goes first so Deserialize can reject a foreign stream before it reads any
        // type data.
        stream.Write(HeaderBytes, 0, HeaderBytes.Length);

        ValueWriter writer = SerializerFactory.CreateSerializerForValue(value, stream);
        writer.Serialize(value);
    }

    public IMxSerializable Deserialize(Stream stream)
    {

        byte[] header = new byte[2];

        int read = stream.Read(header, 0, header.Length);
        // A stream shorter than the header, or one not starting with it, is rejected.
        bool invalid = !(read == HeaderBytes.Length) || header[0] != HeaderBytes[0] || header[1] != HeaderBytes[1];
        if (invalid)
        {
            throw new EldedexException(new UserMessage(StringPool.GetString(-854578764)));
        }

        string typeName;
        // Reading the type record leaves the stream at the body, where the serializer created next
        // starts reading.
        SerializedType type = new StreamSerializer(stream).ReadSerializedType(out typeName);

        ValueWriter reader = SerializerFactory.CreateSerializer(type, stream);

        // The cast throws InvalidCastException when the rebuilt object does not implement
        // IMxSerializable.
        IMxSerializable result = (IMxSerializable)(reader.Deserialize());
        return result;
    }
}
