/*
 * Holds a name, a value and a one-byte kind as an INamedValue, built directly or from a reflected
 * field of an object.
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

internal struct PropertyEntry : INamedValue
{
    private object value;
    private byte kind;
    private string name;

    /// <summary>
    /// Entries built without a kind get 0.
    /// </summary>
    internal PropertyEntry(string entryName, object entryValue) : this(entryName, entryValue, 0)
    {
    }

    internal PropertyEntry(string entryName, object entryValue, byte entryKind)
    {

        name = entryName;

        value = entryValue;

        kind = entryKind;
    }

    /// <summary>
    /// Reads the field's value from owner once, so later assignments to that field are not seen by
    /// the entry.
    /// </summary>
    internal PropertyEntry(FieldInfo field, object owner) : this(field.Name, field.GetValue(owner))
    {
    }

    /// <summary>
    /// As this is a struct, setting Name or Value on a copy leaves other copies unchanged.
    /// </summary>
    public string Name
    {
        get { return name; }

        set { name = value; }
    }

    public object Value
    {
        get { return value; }

        set { this.value = value; }
    }

    public Type ValueType
    {
        // The runtime type of the stored value, which can be narrower than a field's declared
        // type; null when the value is null.
        get { return (value == null ? null : value.GetType()); }
    }

    public byte Kind
    {
        get { return kind; }
    }
}
