/*
 * Reads creep settings from a fresh ConfigStore on each call and writes back only the calibration
 * name.
 */
namespace BrisaVo.SDK.Configs
{
    public partial class CreepConfigLoader
    {
        public CreepConfigLoader()
        {
        }

        public CreepConfig Load()
        {
            var ini = new ConfigStore();
            
            // Frame range and calibration are upper-cased on load; IdealTimeInSeconds and
            // ActiveMask are not read and keep their defaults.
            var config = new CreepConfig
            {
                CreepFrameRange = ini.ReadValue(CONSTS.SECTION_CREEPB, "CreepFrameRange").ToUpper(),
                Calibration = ini.ReadValue(CONSTS.SECTION_CREEPB, "Calibr").ToUpper(),
                ZeroFrame = ini.ReadBool("ZERO_FRAME")
            };
            return config;
        }

        public void Save(CreepConfig config)
        {
            var ini = new ConfigStore();
            ini.WriteValue(CONSTS.SECTION_CREEPB, "Calibr", config.Calibration);
        }
    }
}
