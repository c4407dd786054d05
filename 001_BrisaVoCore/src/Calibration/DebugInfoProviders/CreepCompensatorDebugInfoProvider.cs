/*
 * Links the creep configuration file and the creep compensator factory for debugging. Get reports
 * the configured mode along with the log the factory records while building a compensator, and
 * Save writes an edited mode back.
 */
using BrisaVo.Core.DebugInfoProviders;
using BrisaVo.SDK;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Calibration.Creep.Compensators;
using BrisaVo.SDK.Configs;

namespace BrisaVo.Core.Calibration.DebugInfoProviders
{
    /// <summary>
    /// Provides debug information about creep compensator.
    /// </summary>
    internal class CreepCompensatorDebugInfoProvider
    {
        #region Fields

        private readonly CreepConfigLoader _configLoader;

        private readonly CreepCompensatorFactory _factory;
        
        #endregion

        #region Constructors

        public CreepCompensatorDebugInfoProvider()
        {
            _configLoader = new CreepConfigLoader();

            _factory = new CreepCompensatorFactory();
        }
        
        #endregion

        #region Methods

        public CreepCompensationDebugInfo Get(ISensorCalibration calibration)
        {
            var config = _configLoader.Load();

            var recorder = new DiagnosticRecorder();

            // The compensator this returns is discarded; the call runs only so the recorder
            // collects its records.
            _factory.Create(calibration, recorder);

            var info = new CreepCompensationDebugInfo
            {
                Mode = config.Calibration
                ,
                Log = recorder.Records
            };

            return info;
        }

        public void Save(CreepCompensationDebugInfo debugInfo)
        {
            // This loads the model, changes only Calibration, then saves, so every other setting
            // keeps its loaded value.
            var model = _configLoader.Load();

            model.Calibration = debugInfo.Mode;

            _configLoader.Save(model);
        }

        #endregion
    }
}
