using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Exceptions;

internal sealed class ConnectionAddressParser
{
    public ConnectionAddressParser()
    {
    }

    public List<IPAddress> ParseIpAddresses(string a)
    {
        List<IPAddress> list = new List<IPAddress>();
        string[] array = a.Replace("udp://", string.Empty).Split(new char[]
        {
            '|'
        });
        foreach (string text in array)
        {
            ConnectionAddressParser.ParsedAddress parsedAddress = new ConnectionAddressParser.ParsedAddress();
            bool flag = IPAddress.TryParse(text, out parsedAddress.address);
            if (flag)
            {
                bool flag2 = list.Any((IPAddress x) => x.Equals(parsedAddress.address));
                if (flag2)
                {
                    throw new DeviceNotReadyException(string.Format("Duplicate IP address: {0} has already been specified", parsedAddress.address));
                }
                list.Add(parsedAddress.address);
            }
            else
            {
                throw new DeviceNotReadyException("Unable to parse IP Address: " + text + " Error: Not found");
            }
        }
        return list;
    }

    public List<string> ParsePortList(EldedexSettings a)
    {
        bool flag = StringExtensions.IsNullOrEmptyString(a.Port);
        if (flag)
        {
            throw new EldedexException(ErrorCode.E2003_CONNECT_TO_COM_PORT, "COM port is not set.");
        }
        List<string> list = new List<string>();
        // Empty segments are dropped here, so "COM3||COM4|" yields COM3 and COM4. A value without
        // '|' is kept as is.
        bool flag2 = a.Port.Contains('|');
        if (flag2)
        {
            list.AddRange(a.Port.Split(new char[]
            {
                '|'
            }, StringSplitOptions.RemoveEmptyEntries));
        }
        else
        {
            list.Add(a.Port);
        }
        return list;
    }

    private sealed class ParsedAddress
    {
        public ParsedAddress()
        {
        }

        public IPAddress address;
    }
}
