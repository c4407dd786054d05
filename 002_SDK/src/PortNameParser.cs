/*
 * Extracts a port name from device parameters, or returns null when it is absent or empty.
 */
using System;
using BrisaVo.SDK.Tools;

sealed class PortNameParser {
    public PortNameParser() { }

    public string ParsePortName(string parameters) {
        // new char[1] holds a single null character, so trailing '\0' padding is cut before
        // whitespace is trimmed.
        string portName = DeviceParameterParser.GetParamValue(parameters, StringPool.GetString(-854589259), StringPool.GetString(-854589031))?.TrimEnd(new char[1]).Trim();
        bool isEmpty = StringExtensions.IsNullOrEmptyString(portName);
        string result;
        if ( isEmpty ) {
            result = null;
        } else {
            result = portName;
        }

        return result;
    }
}
