/*
 * Fills each masked sensel of a frame with the rounded mean of its unmasked neighbours in the
 * surrounding 3 by 3 block. The block is cut off at the frame's edges.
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

internal sealed class FrameSmoother
{

    public FrameSmoother()
    {
    }

    public void SmoothMaskedPixels(FrameMask mask, IDataFrame frame)
    {

        ushort[] values = frame.GetArray();

        bool[] masked = mask.GetArray();

        int height = frame.Height;

        int width = frame.Width;

        for (int row = 0; row < height; row++)
        {
            for (int column = 0; column < width; column++)
            {
                int index = row * width + column;

                // Only unmasked values are read and only masked ones are written, so the loop
                // order does not change the result.
                bool isMasked = masked[index];
                if (isMasked)
                {

                    int sum = 0;

                    int count = 0;

                    for (int y = row - 1; y <= row + 1; y++)
                    {
                        for (int x = column - 1; x <= column + 1; x++)
                        {
                            int neighbour = y * width + x;

                            // The bounds tests run before masked[neighbour], so an index outside
                            // the frame, such as one above the first row, is never read.
                            bool usable = y >= 0 && x >= 0 && y < height && x < width && !masked[neighbour];
                            if (usable)
                            {

                                sum += values[neighbour];

                                count++;
                            }
                        }
                    }

                    // Adding 0.5 before the cast rounds half up. Neighbours 10, 11 and 12 give 11,
                    // and neighbours 10 and 11 give 10.5 + 0.5, also 11.
                    values[index] = (ushort)((double)(sum) / (double)(count) + 0.5);
                }
            }
        }
    }
}
