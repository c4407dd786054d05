/*
 * Builds the creep compensator for a sensor calibration. It loads the creep config, asks the curve
 * source factory for a curve source, then takes the first calibration frame with a positive creep
 * target psi as the baseline. When there is no source, no such frame, or the frame is not in uS,
 * it writes the reason and "NOT Applied" to the recorder and returns a compensator that does
 * nothing, so callers can still call Compensate. Otherwise the frame and source go into a per-cell
 * FrameCreepCompensator with default options.
 */
using System.Linq;
using BrisaVo.SDK.Calibration.Creep.SourceCreators;
using BrisaVo.SDK.Calibration.Creep.Sources;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Creep;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Calibration.Creep.Compensators
{
    internal class CreepCompensatorFactory
    {
        readonly CreepCurveSourceFactory _creepCurveSourceFactory;

        readonly CreepConfigLoader _configLoader;

        public CreepCompensatorFactory()
        {
            _creepCurveSourceFactory = new CreepCurveSourceFactory();
            _configLoader = new CreepConfigLoader();
        }

        public ICreepCompensator Create(ISensorCalibration senselCalibration, IDiagnosticRecorder errorRecorder)
        {
            ICreepCompensator returnObj;
            var   creepconfig = _configLoader.Load();

            var creepCurveSource = _creepCurveSourceFactory.Create(senselCalibration, creepconfig, errorRecorder);

            if (creepCurveSource == null)
            {
                errorRecorder.Set("CA Compensation", "NOT Applied");
                returnObj =new EmptyCreepCompensator();
            }
            else
            {
                // Takes the first matching frame in the order GetCalFrames returns them; its cell
                // values become the starting value of every cell compensator.
                var frame = senselCalibration.GetCalFrames().FirstOrDefault(frm=>
                    frm.CreepTargetPsi > 0);
                if (frame == null)
                {
                    errorRecorder.Set("No cal recorded with target psi >0 ");
                    errorRecorder.Set("CA Compensation", "NOT Applied");
                    returnObj= new EmptyCreepCompensator();
                }
                else
                {

                    // Frames in any other unit are rejected, and the unit name is recorded with
                    // the message.
                    if (frame.Units != BrisaVoDataUnits.uS)
                    {
                        errorRecorder.Set("Only supported for files recorded in uS units,this is recorded in",
                            frame.Units.ToString());
                        errorRecorder.Set("CA Compensation", "NOT Applied");
                        returnObj= new EmptyCreepCompensator();
                    }
                    else
                    {
                        returnObj= Create(frame, creepCurveSource);
                    }
                }
            }

            return returnObj;
        }

        /// <summary>
        /// Skips config loading and all checks; the frame's values at this call become each cell's
        /// baseline.
        /// </summary>
        public ICreepCompensator Create(IDataFrame frame, ICreepCurveSource source)
        {
            ICreepCompensator compensator = new FrameCreepCompensator(frame, source, new CreepCompensatorOptions());
            return compensator;
        }
    }
}
