/*
 * Maps CSV column names to their zero-based positions without regard to case: names are stored
 * upper-cased, and every lookup upper-cases its argument first. A map is built either from a
 * header line split by CsvParser or from an already split header array, and columns can be renamed
 * afterwards.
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

internal sealed class CsvHeaderMap
{
    private readonly Dictionary<string, int> columns;

    /// <summary>
    /// The given dictionary is kept, not copied. Its keys must already be upper case to be found,
    /// and RenameColumn changes it for the caller as well.
    /// </summary>
    public CsvHeaderMap(Dictionary<string, int> columnIndices)
    {
        columns = columnIndices;
    }

    public static CsvHeaderMap FromCsvLine(string line)
    {

        string[] headers = new CsvParser().Parse(line);

        CsvHeaderMap map = FromHeaders(headers);
        return map;
    }

    public static CsvHeaderMap FromHeaders(string[] headers)
    {

        Dictionary<string, int> columnIndices = new Dictionary<string, int>();

        for (int index = 0; index < headers.Length; index++)
        {
            string header = headers[index];

            // Blank headers get no entry but still use up their index, so "a", "", "b" maps A to 0
            // and B to 2. A repeated name such as "x" and "X" makes Add throw ArgumentException.
            bool named = !String.IsNullOrWhiteSpace(header);
            if (named)
            {

                columnIndices.Add(header.ToUpper(), index);
            }
        }

        CsvHeaderMap map = new CsvHeaderMap(columnIndices);
        return map;
    }

    public int GetColumnIndex(string name)
    {

        int index;
        bool found = columns.TryGetValue(name.ToUpper(), out index);

        int result;
        if (found)
        {
            result = index;
        }

        else
        {
            // -1 marks a column that is not in the map.
            result = -1;
        }
        return result;
    }

    public void RenameColumn(string oldName, string newName)
    {

        oldName = oldName.ToUpper();

        if (!columns.ContainsKey(oldName))
        {
            return;
        }

        newName = newName.ToUpper();

        // The index is read and stored under the new name before the old key is removed. If the
        // new name already exists, including when it equals the old name in another case, Add
        // throws and the map stays unchanged.
        columns.Add(newName, columns[oldName]);

        columns.Remove(oldName);
    }
}
