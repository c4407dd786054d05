/*
 * Corrects frame pixels line by line with a gain compensator picked by the frame's gain and delay.
 * AdjustLine gets or builds the compensator, takes the cached lines (each an array of flat pixel
 * indices), and rescales each line through AdjustLinePixels. Lines come from a labelled pattern
 * frame built for the mode and run through the same mask as the data, so the grouping follows the
 * mask. SetGainFactory must run before the first AdjustLine, because new compensators come from
 * the factory it sets.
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

internal sealed class LineAdjuster : ILineAdjuster
{
    /// <summary>
    /// Cached per gain and delay pair; a null from the factory is cached as well, so later frames
    /// with that pair are skipped without asking the factory again.
    /// </summary>
    private readonly Dictionary<GainDelay, GainCompensator> compensators = new Dictionary<GainDelay, GainCompensator>();
    private List<int[]> lines;
    private TransformationMask lastMask;
    private Size lastSize;
    private Mmode lastMode;
    private GainProfileFactory profileFactory;
    private readonly SensorLayout layout;
    public LineAdjuster()
    {
        layout = new SensorLayout();
    }

    public void AdjustLine(IDataFrame frame, TransformationMask mask, Mmode mode)
    {

        GainCompensator compensator = GetCompensator(frame);

        // Without a compensator the frame is left as it is.
        bool noCompensator = compensator == null;
        if (noCompensator)
        {
            return;
        }

        // The same cached list object is returned on every call until the mask instance, size or
        // mode changes.
        List<int[]> lineIndices = GetLineIndices(frame.Size, mask, mode);
        lineIndices.ForEach(delegate (int[] line)
        {
            AdjustLinePixels(frame, line, compensator);
        }
        );
    }

    private List<int[]> GetLineIndices(Size size, TransformationMask mask, Mmode mode)
    {
        // The cache is rebuilt when a different mask instance, size or mode is passed or nothing
        // is cached yet.
        bool rebuild = !ReferenceEquals(lastMask, mask) || lastSize != size || !Equals(lastMode, mode) || lines == null;

        if (rebuild)
        {
            Dictionary<int, List<Point>> pointsByLine = new Dictionary<int, List<Point>>();
            lastMask = mask;
            lastSize = size;
            lastMode = mode;

            Frame pattern = CreateLinePattern(size, mode);

            IDataFrame transformed;

            if (mask != null)
            {
                transformed = mask.Apply(pattern);
            }

            else
            {
                transformed = pattern;
            }

            // Groups positions by label, so each label collects the points where one pattern line
            // ended up after the mask.
            transformed.ForAll<ushort>(delegate (ushort value, Point point)
            {
                List<Point> points;
                if (!pointsByLine.TryGetValue(value, out points))
                {
                    points = new List<Point>();
                    pointsByLine.Add(value, points);
                }

                points.Add(point);
            }
            );

            // Lines are sorted by label, and each point becomes a row-major index: point (3, 2) in
            // a 10-wide frame gives 2 * 10 + 3 = 23.
            lines = (from pair in pointsByLine
                     orderby pair.Key
                     select pair.Value.Select(point => point.Y * size.Width + point.X).ToArray()).ToList();
        }

        return lines;
    }

    /// <summary>
    /// Labels count up and restart at each multiple of the block width. With a width of 16, indices
    /// 0 to 255 hold 0 to 15 repeated, indices 256 to 271 hold 0 to 15 once more, and from 272 on
    /// the labels cycle 16 to 31, because the restart value becomes the block width once the index
    /// reaches 16 * 16.
    /// </summary>
    private Frame CreateLinePattern(Size size, Mmode mode)
    {

        ushort blockWidth = (ushort)(layout.GetSizeForMode(mode).Width);
        ushort[] values = new ushort[AreaMath.mt(size)];
        ushort value = 0;

        for (int index = 0; index < values.Length; index++)
        {
            values[index] = value;
            value++;
            bool blockEnd = value % blockWidth == 0;
            if (blockEnd)
            {
                value = index >= blockWidth * blockWidth ? blockWidth : (ushort)(0);
            }
        }

        Frame pattern = new Frame(size, values, DateTime.Now, GainDelay.Empty);
        return pattern;
    }

    private void AdjustLinePixels(IDataFrame frame, int[] line, GainCompensator compensator)
    {

        ushort[] values = frame.GetArray();
        double[] normalized = new double[line.Length];
        double total = 0;

        double scale = frame.Scale;
        // Every normalized value and the total are computed before any write, so each pixel is
        // adjusted against the same total taken from the unadjusted line.
        for (int index = 0; index < line.Length; index++)
        {
            double value = values[line[index]] / scale;

            normalized[index] = value;
            total += value;
        }

        for (int index = 0; index < line.Length; index++)
        {
            // The compensator result is multiplied back by the scale and clamped to the ushort
            // range before it replaces the pixel.
            ushort adjusted = NumericExtensions.ToClampedUInt16(compensator.kg(normalized[index], total) * scale);

            values[line[index]] = adjusted;
        }
    }

    private GainCompensator GetCompensator(IDataFrame frame)
    {

        GainDelay key = new GainDelay()
        {

            Gain = frame.Gain, Delay = frame.Delay
        };

        bool missing = !compensators.ContainsKey(key);
        if (missing)
        {
            GainCompensator compensator = profileFactory.CreateProfile(key);
            compensators.Add(key, compensator);
        }

        GainCompensator result = compensators[key];
        return result;
    }

    /// <summary>
    /// Setting a new factory drops all cached compensators, so none built from the previous store
    /// are reused.
    /// </summary>
    public void SetGainFactory(AdjustmentStore store)
    {

        profileFactory = new GainProfileFactory(store);
        compensators.Clear();
    }
}
