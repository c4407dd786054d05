/*
 * Builds a creep correction from calibration frames. CreepCalculator accumulates the frames under
 * the creep config, NearestFrameSelector picks the accumulated frame closest to the ideal time,
 * and every accumulated frame's masked average is divided by that frame's average. The resulting
 * (time, ratio) points feed a LinearInterpolator, which a ConstantSizeProvider returns for every
 * sensel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrisaVo.SDK.Configs;

internal sealed class CreepCorrectionCalculator : CreepCalculatorBase
{
    private readonly CreepCalculator _creepCalculator;
    private readonly NearestFrameSelector _nearestFrameSelector;

    public CreepCorrectionCalculator()
    {
        _creepCalculator = new CreepCalculator();
        _nearestFrameSelector = new NearestFrameSelector();
    }

    public CreepMap ComputeCreepCurve(
        System.Collections.Generic.IList<BrisaVo.SDK.Calibration.ICalibrationFrame> calibrationFrames,
        BrisaVo.SDK.Configs.CreepConfig creepConfig)
    {
        var array = _creepCalculator.Accumulate(calibrationFrames, creepConfig);
        var nearestFrame = _nearestFrameSelector.SelectNearest(array, creepConfig.IdealTimeInSeconds);
        var idealValue = nearestFrame.ComputeAverage(creepConfig.ActiveMask, false);

        // Ratios are relative to the ideal frame. With an ideal average of 200, a frame at time 10
        // averaging 180 gives the point (10, 0.9), and the ideal frame itself gives 1.
        var points = array
            .Select(x => new KeyValuePair<double, double>(x.Time,
                x.ComputeAverage(creepConfig.ActiveMask, false)/idealValue))
            .ToList();

        var interpolator = new LinearInterpolator(points);
        var sizeProvider = new ConstantSizeProvider(interpolator);
        CreepMap creep = sizeProvider;
        return creep;
    }
}
