/*
 * Turns any sensor calibration into a calibration set, reusing the object when it already is one.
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

internal sealed class SensorCalibrationSetFactory : ISensorCalibrationSetFactory
{

    public SensorCalibrationSetFactory()
    {
    }

    /// <summary>
    /// The as cast returns the same instance when calibration implements ISensorCalibrationSet;
    /// otherwise, null included, it is handed to a new SensorCalibrationSet, so callers may get
    /// back the very object they passed in.
    /// </summary>
    public ISensorCalibrationSet Create(ISensorCalibration calibration)
    {

        ISensorCalibrationSet set = calibration as ISensorCalibrationSet;
        bool isSet = set != null;

        ISensorCalibrationSet result;
        if (isSet)
        {
            result = set;
        }

        else
        {
            result = new SensorCalibrationSet(calibration);
        }
        return result;
    }
}
