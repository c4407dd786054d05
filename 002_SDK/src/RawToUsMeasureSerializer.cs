/*
 * Converts a RawToUsMeasure to and from named entries in an MxSerializationInfo: SCALE, NAME,
 * GAIN, DELAY, OHMS and POINTS. On write, the gain and delay sorted lists are reduced to their key
 * arrays, and the nested CalPoints grid is flattened into one four-dimensional ushort array. On
 * read, each key is mapped back to its position in the stored array, and the 4D array is unpacked
 * into per-cell 2D arrays. If the key arrays cannot be read, the measure falls back to SetDefault;
 * if POINTS is not 4D, it is read in the nested form instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrisaVo.SDK.Configs;

internal sealed class RawToUsMeasureSerializer
{
    public void WriteMeasure(BrisaVo.SDK.Serialization.MxSerializationInfo info, BrisaVo.SDK.Calibration.RawToUsConverters.RawToUsMeasure measure)
    {
        info.AddValue("SCALE", measure.FrameScale);
        info.AddValue("NAME", measure.Name);
        WriteCalibrationArrays(info, measure);
    }

    public BrisaVo.SDK.Calibration.RawToUsConverters.RawToUsMeasure ReadMeasure(BrisaVo.SDK.Serialization.MxSerializationInfo info)
    {
        var measure = new BrisaVo.SDK.Calibration.RawToUsConverters.RawToUsMeasure();
        try
        {
            var gains = (int[])info.GetValue("GAIN");
            var delays = (int[])info.GetValue("DELAY");
            var ohms = (int[])info.GetValue("OHMS");
            measure.GainInd = new System.Collections.Generic.SortedList<int, int>();
            for (var gainIndex = 0; gainIndex < gains.Length; gainIndex++)
            {
                // Each gain is keyed to its position in the stored array, so gains [10, 20] give
                // {10→0, 20→1}. A repeated gain makes Add throw, which sends the measure to
                // SetDefault.
                measure.GainInd.Add(gains[gainIndex], gainIndex);
            }

            measure.DelayInd = new System.Collections.Generic.SortedList<int, int>();
            for (var delayIndex = 0; delayIndex < delays.Length; delayIndex++)
            {
                measure.DelayInd.Add(delays[delayIndex], delayIndex);
            }

            measure.Ohms = new System.Collections.Generic.List<int>(ohms);
        }
        catch (Exception)
        {
            // This catches any failure in the block above, including a missing entry, a failed
            // cast or a duplicate key.
            measure.SetDefault();
        }

        try
        {
            var points = (ushort[,,,])info.GetValue("POINTS");
            measure.CalPoints = new ushort[points.GetLength(0), points.GetLength(1)][,];
            for (var gainIndex = 0; gainIndex < points.GetLength(0); gainIndex++)
            {
                for (var delayIndex = 0; delayIndex < points.GetLength(1); delayIndex++)
                {
                    measure.CalPoints[gainIndex, delayIndex] = new ushort[points.GetLength(2), points.GetLength(3)];
                    for (var pointIndex = 0; pointIndex < points.GetLength(2); pointIndex++)
                    {
                        for (var valueIndex = 0; valueIndex < points.GetLength(3); valueIndex++)
                        {
                            measure.CalPoints[gainIndex, delayIndex][pointIndex, valueIndex] =
                                points[gainIndex, delayIndex, pointIndex, valueIndex];
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
            // POINTS stored in the nested ushort[,][,] shape also loads. If this second cast
            // fails, the exception leaves the method.
            measure.CalPoints =
                (ushort[,][,])info.GetValue("POINTS");
        }

        // SCALE and NAME are read outside both try blocks, so a failure here is not caught.
        measure.FrameScale = info.GetDouble("SCALE");
        measure.Name = info.GetString("NAME");
        var result = measure;
        return result;
    }

    private void WriteCalibrationArrays(BrisaVo.SDK.Serialization.MxSerializationInfo info, BrisaVo.SDK.Calibration.RawToUsConverters.RawToUsMeasure measure)
    {
        var gains = new int[measure.GainInd.Count];
        for (var i = 0; i < gains.Length; i++)
        {
            // SortedList keys come out in ascending order, so the position written here matches
            // the index that ReadMeasure rebuilds.
            gains[i] = measure.GainInd.Keys[i];
        }

        var delays = new int[measure.DelayInd.Count];
        for (var i = 0; i < delays.Length; i++)
        {
            delays[i] = measure.DelayInd.Keys[i];
        }

        info.AddValue("GAIN", gains);
        info.AddValue("DELAY", delays);
        info.AddValue("OHMS", measure.Ohms.ToArray());
        // Both inner dimensions come from cell [0, 0]. CalPoints needs at least one cell, and a
        // cell larger than [0, 0] would overflow the flat array.
        var points = new ushort[measure.CalPoints.GetLength(0), measure.CalPoints.GetLength(1),
            measure.CalPoints[0, 0].GetLength(0),
            measure.CalPoints[0, 0].GetLength(1)];
        for (var gainIndex = 0; gainIndex < measure.CalPoints.GetLength(0); gainIndex++)
        {
            for (var delayIndex = 0; delayIndex < measure.CalPoints.GetLength(1); delayIndex++)
            {
                for (var pointIndex = 0; pointIndex < measure.CalPoints[gainIndex, delayIndex].GetLength(0); pointIndex++)
                {
                    for (var valueIndex = 0; valueIndex < measure.CalPoints[gainIndex, delayIndex].GetLength(1); valueIndex++)
                    {
                        points[gainIndex, delayIndex, pointIndex, valueIndex] =
                            measure.CalPoints[gainIndex, delayIndex][pointIndex, valueIndex];
                    }
                }
            }
        }

        // ReadMeasure expects this 4D layout first.
        info.AddValue("POINTS", points);
    }
}
