/*
 * Chooses the creep compensator for a sensor calibration. It loads the creep configuration and
 * computes a creep map from it and the calibration. It returns a working CreepCompensator only
 * when a map exists and the calibration's zero gain/delay frame is in microsecond units; in every
 * other case it returns a NullCreepCompensator.
 */
using System.Linq;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Calibration.Creep.Compensators;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Models;

internal sealed class CreepCompensatorFactory
{

    #region Fields
    private readonly CreepCalibrator creepCalibrator;
    private readonly CreepConfigLoader configLoader;
    #endregion

    #region Constructors
    public CreepCompensatorFactory()
    {
        creepCalibrator = new CreepCalibrator();
        configLoader = new CreepConfigLoader();
    }
    #endregion

    #region Functions
    public ICreepCompensator CreateCompensator(ISensorCalibration calibration)
    {
        ICreepCompensator compensator;
        // The configuration is loaded again on each call.
        var config = configLoader.Load();
        var creepMap = creepCalibrator.ComputeCreep(calibration, config);
        if (creepMap == null)
        {
            compensator = new NullCreepCompensator();
        }
        else
        {
            // Only the first frame whose GainDelay equals GainDelay.Zero is used.
            var zeroFrame = calibration.GetCalFrames().FirstOrDefault(frame => frame.GainDelay == GainDelay.Zero);
            if (zeroFrame == null)
            {
                compensator = new NullCreepCompensator();
            }
            else
            {
                if (zeroFrame.Units != BrisaVoDataUnits.uS)
                {
                    compensator = new NullCreepCompensator();
                }
                else
                {
                    compensator = this.CreateCompensatorFor((IDataFrame)zeroFrame, creepMap);
                }
            }
        }
        return compensator;
    }

    /// <summary>
    /// Performs none of the checks above; the caller supplies the frame and map directly.
    /// </summary>
    public ICreepCompensator CreateCompensatorFor(IDataFrame frame, CreepMap creepMap)
    {
        ICreepCompensator compensator = new CreepCompensator(frame, creepMap, new DefaultCreepModel());
        return compensator;
    }
    #endregion
}
