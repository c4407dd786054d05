/*
 * Converts calibration measures between a set grouped by gain and delay and a flat list of frame
 * statistics. FrameSerializer moves the frames to and from serialization info, and
 * CalibrationTextCodec moves them to and from text. Frames are ordered by step: odd steps carry a
 * target, and even steps carry a load that belongs to the latest target. Reading rebuilds the set
 * and averages repeated measures, while writing flattens the set with step numbers that read back
 * into the same roles.
 */
using BrisaVo.SDK;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using BrisaVo.SDK.Serialization;

sealed class CalibrationMeasureConverter {
    readonly FrameSerializer serializer;
    readonly CalibrationTextCodec textCodec;

    public CalibrationMeasureConverter() {
        serializer = new FrameSerializer();
        textCodec = new CalibrationTextCodec();
    }

    public LineAdjustmentMeasureSetInOhm ReadCalibration(MxSerializationInfo info) {
        IEnumerable<FrameStatistics> frames = serializer.Deserialize(info);
        LineAdjustmentMeasureSetInOhm measureSet = BuildMeasureSet(frames);
        return measureSet;
    }

    public void WriteCalibration(MxSerializationInfo info, LineAdjustmentMeasureSetInOhm measureSet) {
        List<FrameStatistics> frames = ToFrames(measureSet);
        serializer.Serialize(info, frames);
    }

    public string ExportText(LineAdjustmentMeasureSetInOhm measureSet, bool flag) {
        List<FrameStatistics> frames = ToFrames(measureSet);
        string text = textCodec.kj(frames, flag);
        return text;
    }

    public LineAdjustmentMeasureSetInOhm ImportText(CalibrationSource source) {
        List<FrameStatistics> frames = textCodec.kj(source);
        LineAdjustmentMeasureSetInOhm measureSet = BuildMeasureSet(frames);
        return measureSet;
    }

    /// <summary>
    /// Frames are walked in order, so a load frame must come after some target frame, or
    /// InvalidOperationException is thrown. Frames with different gain and delay may interleave,
    /// since each target frame reselects the current measure.
    /// </summary>
    LineAdjustmentMeasureSetInOhm BuildMeasureSet(IEnumerable<FrameStatistics> frames) {
        LineAdjustmentMeasureSetInOhm measureSet = new LineAdjustmentMeasureSetInOhm();
        LineAdjustmentMeasureInOhm current = null;
        foreach (FrameStatistics frame in frames) {
            bool isTarget = IsTargetStep(frame.GetStepCount());
            if (isTarget) {
                current = GetOrAddMeasure(frame, measureSet);
                current.RealTargetsInRaw.Add(frame.GetHighLevel());
            } else {
                bool hasNoTarget = current == null;
                if (hasNoTarget) {
                    throw new InvalidOperationException(StringPool.GetString(-854586116));
                }

                // In a load frame the low level is the nominal load and the high level is the raw
                // reading; in a target frame they are the nominal target and its raw reading.
                current.NominalLoadsInOhm.Add(frame.GetLowLevel());
                current.RealLoadsInRaw.Add(frame.GetHighLevel());
            }
        }

        {
            // Measures with a repeated nominal target are merged only at this point.
            LineAdjustmentMeasureSetInOhm averaged = AverageMeasureSet(measureSet);
            return averaged;
        }
    }

    /// <summary>
    /// For example, 101 and 103 are targets and 102 is a load.
    /// </summary>
    bool IsTargetStep(int step) {
        bool isTarget = (step % 2) == 1;
        return isTarget;
    }

    LineAdjustmentMeasureSetInOhm AverageMeasureSet(LineAdjustmentMeasureSetInOhm measureSet) {
        LineAdjustmentMeasureSetInOhm averaged = new LineAdjustmentMeasureSetInOhm {
            GainDelays = measureSet.GainDelays.ToDictionary(pair => pair.Key, AverageGainDelay)
        };
        return averaged;
    }

    List<LineAdjustmentMeasureInOhm> AverageMeasures(IEnumerable<LineAdjustmentMeasureInOhm> measures) {
        List<LineAdjustmentMeasureInOhm> averaged = measures.GroupBy(measure => measure.NominalTargetInOhm).Select(AverageGrouping).ToList();
        return averaged;
    }

    /// <summary>
    /// Averages element by element into the first measure, so that measure is mutated, and its
    /// nominal loads are kept. The loop bounds come from the first measure, so every other measure
    /// needs at least as many entries. For example, loads [10, 20] and [12, 22] give [11, 21].
    /// </summary>
    LineAdjustmentMeasureInOhm AverageGroup(List<LineAdjustmentMeasureInOhm> measures) {
        LineAdjustmentMeasureInOhm first = measures.First();
        for (int i = 0; i < first.RealLoadsInRaw.Count; i ++) {
            first.RealLoadsInRaw[i] = measures.Select(measure => measure.RealLoadsInRaw[i]).Average();
        }
		
        for (int i = 0; i < first.RealTargetsInRaw.Count; i ++) {
            first.RealTargetsInRaw[i] = measures.Select(measure => measure.RealTargetsInRaw[i]).Average();
        }
		
        LineAdjustmentMeasureInOhm result = first;
        return result;
    }

    LineAdjustmentMeasureInOhm GetOrAddMeasure(FrameStatistics frame, LineAdjustmentMeasureSetInOhm measureSet) {
        GainDelay gainDelay = new GainDelay { Gain = frame.GetStartRow(), Delay = frame.GetEndRow() };
        bool isNew = !measureSet.GainDelays.ContainsKey(gainDelay);
        if (isNew) {
            measureSet.GainDelays.Add(gainDelay, new List<LineAdjustmentMeasureInOhm>());
        }

        List<LineAdjustmentMeasureInOhm> measures = measureSet.GainDelays[gainDelay];
        LineAdjustmentMeasureInOhm last = measures.LastOrDefault();
        // A new measure starts only when the nominal target differs from the last one in this
        // list. Consecutive target frames at 50 ohm therefore fill one measure, while a later
        // return to 50 ohm opens a second one that averaging merges.
        bool startsNew = (last == null) || !last.NominalTargetInOhm.Equals(frame.GetLowLevel());
        if (startsNew) {
            measures.Add(new LineAdjustmentMeasureInOhm(frame.GetLowLevel()));
        }

        LineAdjustmentMeasureInOhm result = measures.Last();
        return result;
    }

    /// <summary>
    /// Writes a target frame and then a load frame for each load index, starting at step 101 so
    /// that targets get odd steps and loads get even ones. One measure with two loads gives steps
    /// 101 to 104. RealTargetsInRaw and RealLoadsInRaw need at least as many entries as
    /// NominalLoadsInOhm.
    /// </summary>
    List<FrameStatistics> ToFrames(LineAdjustmentMeasureSetInOhm measureSet) {
        const int firstStep = 101;
        List<FrameStatistics> frames = new List<FrameStatistics>();

        int step = firstStep;
        foreach (var pair in measureSet.GainDelays) {
            foreach (var measure in pair.Value) {
                for (int index = 0; index < measure.NominalLoadsInOhm.Count; index ++) {
                    FrameStatistics target = new FrameStatistics();
                    target.SetStartRow(pair.Key.Gain);
                    target.SetEndRow(pair.Key.Delay);
                    target.SetStepCount(step ++);
                    target.SetLowLevel(measure.NominalTargetInOhm);
                    target.SetHighLevel(measure.RealTargetsInRaw[index]);
                    frames.Add(target);

                    FrameStatistics load = new FrameStatistics();
                    load.SetStartRow(pair.Key.Gain);
                    load.SetEndRow(pair.Key.Delay);
                    load.SetStepCount(step ++);
                    load.SetLowLevel(measure.NominalLoadsInOhm[index]);
                    load.SetHighLevel(measure.RealLoadsInRaw[index]);
                    frames.Add(load);
                }
            }
        }

        List<FrameStatistics> result = frames;
        return result;
    }

    List<LineAdjustmentMeasureInOhm> AverageGainDelay(KeyValuePair<GainDelay, List<LineAdjustmentMeasureInOhm>> pair) {
        return AverageMeasures(pair.Value);
    }

    LineAdjustmentMeasureInOhm AverageGrouping(IGrouping<double, LineAdjustmentMeasureInOhm> grouping) {
        return AverageGroup(grouping.ToList());
    }
}
