/*
 * An empty configuration holder with only a parameterless constructor.
 */
namespace BrisaVo.SDK.Configs
{
    public class DeviceConfig
    {
        public DeviceConfig()
        {

        }
    }
}
