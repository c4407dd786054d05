/*
 * Builds a creep map from a sensor calibration's frames. It returns null when the calibration is
 * absent, the config names "None", no frames qualify or the calculator raises a WarningException.
 * ComputeCreep writes the ideal time and the active mask into the caller's config before
 * delegating, so those changes stay visible after return.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Configs;

internal sealed class CreepCalibrator
{
    public CreepCalibrator()
    {
    }

    public CreepMap ComputeCreep(ISensorCalibration a, CreepConfig b)
    {
        bool flag = a == null || b.Calibration == "None";
        CreepMap result;
        if (flag)
        {
            result = null;
        }
        else
        {
            ICalibrationFrame[] calFrames = a.GetCalFrames();
            List<ICalibrationFrame> a2 = this.FilterFrames(calFrames);
            bool flag2 = a2 == null;
            if (flag2)
            {
                result = null;
            }
            else
            {
                // IdealTimeInSeconds is overwritten with 180 on every call, whatever the caller
                // set.
                b.IdealTimeInSeconds = 180.0;
                CreepCalculatorBase creepCalculator = this.CreateCalculator(b);
                b.ActiveMask = a.ActiveMask;
                try
                {
                    result = creepCalculator.BuildCreepMap(a2, b);
                }
                catch (WarningException)
                {
                    result = null;
                }
            }
        }
        return result;
    }

    private CreepCalculatorBase CreateCalculator(CreepConfig a)
    {
        // Only the exact name "Creep.PsiProcessing" selects the correction calculator; any other
        // value reaching here, including unknown names, gets CreepMapBuilder.
        bool flag = a.Calibration == "Creep.PsiProcessing";
        CreepCalculatorBase result;
        if (flag)
        {
            result = new CreepCorrectionCalculator();
        }
        else
        {
            result = new CreepMapBuilder();
        }
        return result;
    }

    private List<ICalibrationFrame> FilterFrames(IEnumerable<ICalibrationFrame> a)
    {
        CreepCalibrator.CreepFrameContext creepFrameContext = new CreepCalibrator.CreepFrameContext();
        // Frames without a creep target are dropped and the rest are ordered by timestamp, so the
        // first element is the earliest.
        List<ICalibrationFrame> source = (from f in a
                                          where f.CreepTargetPsi != null
                                          orderby f.Timestamp
                                          select f).ToList<ICalibrationFrame>();
        bool flag = ListExtensions.IsNullOrEmpty<ICalibrationFrame>(source);
        List<ICalibrationFrame> result;
        if (flag)
        {
            result = null;
        }
        else
        {
            // The earliest frame's target is the reference. For example, targets 100, 100 and 150
            // keep only the two frames at 100.
            creepFrameContext.creepTargetPsi = source.First<ICalibrationFrame>().CreepTargetPsi;
            // Frames at or above 750 TempF are also removed. The list can come back empty rather
            // than null, and ComputeCreep still passes it to the calculator.
            result = (from f in source
                      where !(f.SensorBaseFrame.TempF >= 750.0) && !(f.CreepTargetPsi != creepFrameContext.creepTargetPsi)
                      select f).ToList<ICalibrationFrame>();
        }
        return result;
    }

    private sealed class CreepFrameContext
    {
        public CreepFrameContext()
        {
        }

        public double? creepTargetPsi;
    }
}
