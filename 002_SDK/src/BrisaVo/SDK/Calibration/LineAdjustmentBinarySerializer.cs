/*
 * Stores line adjustment records in an MxSerializationInfo as five parallel arrays, one per field,
 * and rebuilds the records from them. Gains holds Gain, Gains2 holds Delay, Gains3 holds Ohm,
 * Matrices holds SenCell and Matrices2 holds Raw. Serialize and Deserialize must keep these names
 * and element types matched.
 */
using BrisaVo.SDK.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace BrisaVo.SDK.Calibration
{
    class LineAdjustmentBinarySerializer
    {
        public IEnumerable<LineAdjustmentDto> Deserialize(MxSerializationInfo info)
        {
            LineAdjustmentDto[] res = new LineAdjustmentDto[0];

            // Backwards compatible
            if (!info.ContainsName("Gains")
                || !info.ContainsName("Gains2")
                || !info.ContainsName("Gains3")
                || !info.ContainsName("Matrices")
                || !info.ContainsName("Matrices2"))
                return res;

            int[] gains = (int[])info.GetValue("Gains");
            int[] gains2 = (int[])info.GetValue("Gains2");
            double[] gains3 = (double[])info.GetValue("Gains3");
            int[] matrices = (int[])info.GetValue("Matrices");
            double[] matrices2 = (double[])info.GetValue("Matrices2");

            List<LineAdjustmentDto> tmp = new List<LineAdjustmentDto>();
            // The count comes from Gains alone; the other four arrays are read at the same index,
            // so each must be at least as long.
            for (int i = 0; i < gains.Length; i++)
            {
                tmp.Add(new LineAdjustmentDto { Ohm = gains3[i], Raw = matrices2[i], Gain = gains[i], Delay = gains2[i], SenCell = matrices[i] });
            }

            return tmp;
        }

        public void Serialize(MxSerializationInfo info, List<LineAdjustmentDto> lineAdjustment)
        {
            // Each record's fields land at the same index in all five arrays, which is the
            // alignment Deserialize depends on.
            info.AddValue("Gains", lineAdjustment.Select(_ => _.Gain).ToArray());
            info.AddValue("Gains2", lineAdjustment.Select(_ => _.Delay).ToArray());
            info.AddValue("Gains3", lineAdjustment.Select(_ => _.Ohm).ToArray());
            info.AddValue("Matrices", lineAdjustment.Select(_ => _.SenCell).ToArray());
            info.AddValue("Matrices2", lineAdjustment.Select(_ => _.Raw).ToArray());
        }
    }
}
