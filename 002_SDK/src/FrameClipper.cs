/*
 * Limits a frame's values to a range given in scaled units. Both bounds are multiplied by the
 * frame's Scale; values under the lower bound become 0, and values over the upper bound become the
 * upper bound. The results are written back into the array that GetArray returns.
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

internal sealed class FrameClipper
{

    public FrameClipper()
    {
    }

    public void ClipToRange(IDataFrame frame, double minValue, double maxValue)
    {

        ushort lower = (ushort)(minValue * (double)(frame.Scale));
        // The upper bound is capped at 65535 before the cast. With Scale 10, min 1.5 and max 100,
        // the bounds are 15 and 1000, so 12 becomes 0, 1200 becomes 1000, and 500 stays.
        ushort upper = (double)(maxValue * (double)(frame.Scale)) <= ushort.MaxValue ? (ushort)(maxValue * (double)(frame.Scale)) : (ushort)(ushort.MaxValue);

        ushort[] values = frame.GetArray();

        for (int index = 0; index < values.Length; index++)
        {
            ushort value = values[index];

            bool below = value < lower;
            if (below)
            {

                values[index] = 0;
            }

            bool above = value > upper;
            if (above)
            {

                values[index] = upper;
            }
        }
    }
}
