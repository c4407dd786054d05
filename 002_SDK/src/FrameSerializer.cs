/*
 * Converts FrameStatistics lists to and from five parallel arrays in an MxSerializationInfo, where
 * index i of every array belongs to the i-th frame. Both methods must keep the same key pairing:
 * ItsSensor holds the start row, DeactivatedBy the end row, EstimatedWeightPerFoot the low level,
 * XActive the step count and XInactive the high level.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using BrisaVo.SDK.Serialization;

internal sealed class FrameSerializer
{
    public FrameSerializer()
    {
    }

    public IEnumerable<FrameStatistics> Deserialize(MxSerializationInfo a)
    {
        // If any one of the five keys is missing, an empty result is returned rather than a
        // partial one.
        bool flag = !a.ContainsName("DeactivatedBy") || !a.ContainsName("ItsSensor") || !a.ContainsName("EstimatedWeightPerFoot") || !a.ContainsName("XActive") || !a.ContainsName("XInactive");
        IEnumerable<FrameStatistics> result;
        if (flag)
        {
            result = new FrameStatistics[0];
        }
        else
        {
            int[] array = (int[])a.GetValue("ItsSensor");
            int[] array2 = (int[])a.GetValue("DeactivatedBy");
            double[] array3 = (double[])a.GetValue("EstimatedWeightPerFoot");
            int[] array4 = (int[])a.GetValue("XActive");
            double[] array5 = (double[])a.GetValue("XInactive");
            List<FrameStatistics> list = new List<FrameStatistics>();
            // The frame count comes from the ItsSensor array. The other four must be at least as
            // long, or indexing throws IndexOutOfRangeException.
            for (int i = 0; i < array.Length; i++)
            {
                FrameStatistics frameStatistics = new FrameStatistics();
                frameStatistics.SetLowLevel(array3[i]);
                frameStatistics.SetHighLevel(array5[i]);
                frameStatistics.SetStartRow(array[i]);
                frameStatistics.SetEndRow(array2[i]);
                frameStatistics.SetStepCount(array4[i]);
                list.Add(frameStatistics);
            }
            result = list;
        }
        return result;
    }

    public void Serialize(MxSerializationInfo a, List<FrameStatistics> b)
    {
        // An empty list writes five empty arrays, which read back as zero frames.
        a.AddValue("ItsSensor", (from x in b
                                 select x.GetStartRow()).ToArray<int>());
        a.AddValue("DeactivatedBy", (from x in b
                                     select x.GetEndRow()).ToArray<int>());
        a.AddValue("EstimatedWeightPerFoot", (from x in b
                                              select x.GetLowLevel()).ToArray<double>());
        a.AddValue("XActive", (from x in b
                               select x.GetStepCount()).ToArray<int>());
        a.AddValue("XInactive", (from x in b
                                 select x.GetHighLevel()).ToArray<double>());
    }
}
