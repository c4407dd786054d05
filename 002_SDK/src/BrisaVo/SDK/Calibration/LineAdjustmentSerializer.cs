/*
 * Converts line-adjustment measure sets to and from a flat list of rows, leaving the binary or CSV
 * form of that row list to the two writers it holds. Writing splits every measure into alternating
 * target and load rows. Reading walks the rows in order, rebuilds measures per gain/delay pair,
 * then merges measures that share a nominal target by averaging their raw readings. SenCell parity
 * is what tells target rows from load rows, so Split and the row-reading Join must agree on it.
 */
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Calibration
{
    class LineAdjustmentSerializer
    {
        readonly LineAdjustmentBinarySerializer binary;
        readonly LineAdjustmentCsvSerializer csv;

        public LineAdjustmentSerializer()
        {
            binary = new LineAdjustmentBinarySerializer();
            csv = new LineAdjustmentCsvSerializer();
        }

        public LineAdjustmentMeasureSetInOhm DeserializeFromBinary(MxSerializationInfo info)
        {
            var list = binary.Deserialize(info);
            var result = Join(list);
            return result;
        }

        public void SerializeToBinary(MxSerializationInfo info, LineAdjustmentMeasureSetInOhm data)
        {
            var list = Split(data);

            binary.Serialize(info, list);
        }

        public string SerializeToCsv(LineAdjustmentMeasureSetInOhm data, bool skipHeader)
        {
            var list = Split(data);

            var csv = this.csv.Serialize(list, skipHeader);
            return csv;
        }

        public LineAdjustmentMeasureSetInOhm DeserializeFromCsv(ITextFile data)
        {
            var list = csv.Deserialize(data);

            var result = Join(list);
            return result;
        }

        /// <summary>
        /// A target row selects or opens a measure and adds its raw reading to it; each later load
        /// row adds its nominal ohms and raw reading to that same measure. A load row that comes
        /// before any target row throws.
        /// </summary>
        LineAdjustmentMeasureSetInOhm Join(IEnumerable<LineAdjustmentDto> flatData)
        {
            var measure = new LineAdjustmentMeasureSetInOhm();
            LineAdjustmentMeasureInOhm target = null;
            foreach (var lineAdj in flatData)
            {
                // Split numbers targets odd and loads even, starting at 101.
                var isTarget = Convert(lineAdj.SenCell);
                if (isTarget)
                {
                    target = Add(lineAdj, measure);
                    target.RealTargetsInRaw.Add(lineAdj.Raw);
                }
                else
                {
                    if (target == null)
                        throw new InvalidOperationException($"Line adjustment file is corrupted");

                    target.NominalLoadsInOhm.Add(lineAdj.Ohm);
                    target.RealLoadsInRaw.Add(lineAdj.Raw);
                }
            }
            // Repeats of the same target ohms that were not adjacent in the rows are merged here.
            var result = Join(measure);
            return result;
        }

        bool Convert(int senCell) =>
            senCell % 2 == 1;

        LineAdjustmentMeasureSetInOhm Join(LineAdjustmentMeasureSetInOhm data)
        {
            var list = new LineAdjustmentMeasureSetInOhm
            {
                GainDelays = data.GainDelays.ToDictionary(_ => _.Key, _ => Join((IEnumerable<LineAdjustmentMeasureInOhm>)_.Value))
            };
            return list;
        }

        List<LineAdjustmentMeasureInOhm> Join(IEnumerable<LineAdjustmentMeasureInOhm> measures)
        {
            var joinedMeasures = measures
                .GroupBy(_ => _.NominalTargetInOhm)
                .Select(_ => Join(_.ToList()))
                .ToList();
            return joinedMeasures;
        }

        /// <summary>
        /// Averages index by index into the first measure of the group, which is changed in place
        /// and returned with its nominal loads unchanged; for example, raw loads [10, 20] and [14,
        /// 24] give [12, 22]. Every measure in the group needs at least as many entries as the
        /// first.
        /// </summary>
        LineAdjustmentMeasureInOhm Join(List<LineAdjustmentMeasureInOhm> measures)
        {
            var joinedMeasure = measures.First();
            for (var i = 0; i < joinedMeasure.RealLoadsInRaw.Count; i++)
            {
                joinedMeasure.RealLoadsInRaw[i] =
                    measures.Select(_ => _.RealLoadsInRaw[i]).Average();
            }

            for (var i = 0; i < joinedMeasure.RealTargetsInRaw.Count; i++)
            {
                joinedMeasure.RealTargetsInRaw[i] =
                    measures.Select(_ => _.RealTargetsInRaw[i]).Average();
            }

            return joinedMeasure;
        }

        LineAdjustmentMeasureInOhm Add(LineAdjustmentDto adjustment, LineAdjustmentMeasureSetInOhm measure)
        {
            var gainDelay = new GainDelay { Gain = adjustment.Gain, Delay = adjustment.Delay };
            if (!measure.GainDelays.ContainsKey(gainDelay))
            {
                measure.GainDelays.Add(gainDelay, new List<LineAdjustmentMeasureInOhm>());
            }
            var gainDelayList = measure.GainDelays[gainDelay];
            // A new measure is opened only when the target ohms differ from the last measure in
            // this list, so consecutive target rows with equal ohms feed one measure.
            var lastOhm = gainDelayList.LastOrDefault();
            if (lastOhm == null || !lastOhm.NominalTargetInOhm.Equals(adjustment.Ohm))
            {
                gainDelayList.Add(new LineAdjustmentMeasureInOhm(adjustment.Ohm));
            }

            return gainDelayList.Last();
        }

        List<LineAdjustmentDto> Split(LineAdjustmentMeasureSetInOhm data)
        {
            var result = new List<LineAdjustmentDto>();
            // The counter is never reset between gain/delay pairs or measures, and each step
            // writes two rows, so targets stay odd and loads stay even.
            const int startSenCell = 101;
            var i = startSenCell;

            foreach (var pair in data.GainDelays)
            {
                var measures = pair.Value;
                foreach (var measure in measures)
                {
                    // Each load index gives one target row and one load row; for example, target
                    // 100 ohms with loads [50, 200] yields rows 101 (100), 102 (50), 103 (100),
                    // 104 (200). RealTargetsInRaw needs at least as many entries as the loads.
                    for (var j = 0; j < measure.NominalLoadsInOhm.Count; j++)
                    {
                        result.Add(new LineAdjustmentDto
                        {
                            Gain = pair.Key.Gain,
                            Delay = pair.Key.Delay,
                            SenCell = i++, //target
                            Ohm = measure.NominalTargetInOhm,
                            Raw = measure.RealTargetsInRaw[j]
                        });

                        result.Add(new LineAdjustmentDto
                        {
                            Gain = pair.Key.Gain,
                            Delay = pair.Key.Delay,
                            SenCell = i++, //load
                            Ohm = measure.NominalLoadsInOhm[j],
                            Raw = measure.RealLoadsInRaw[j]
                        });
                    }
                }
            }

            return result;
        }
    }
}
