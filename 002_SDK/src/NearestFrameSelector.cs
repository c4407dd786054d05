/*
 * Picks the calibration frame whose noise level is closest to a target noise level.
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

internal sealed class NearestFrameSelector
{

    public NearestFrameSelector()
    {
    }

    /// <summary>
    /// An empty list throws from First. The strict comparison keeps the earlier frame on ties: for
    /// a target of 5 and frames at 3 and 7, both are 2 away and the first is returned; a further
    /// frame at 6 would win with distance 1.
    /// </summary>
    public CalibrationFrameWrapper SelectNearest(IList<CalibrationFrameWrapper> frames, double noiseLevel)
    {
        double distance;
        CalibrationFrameWrapper nearest = frames.First();
        double smallest = double.MaxValue;
        foreach (CalibrationFrameWrapper frame in frames)
        {

            distance = Math.Abs(frame.GetNoiseLevel() - noiseLevel);
            bool closer = distance < smallest;
            if (closer)
            {

                smallest = distance;

                nearest = frame;
            }
        }

        return nearest;
    }
}
