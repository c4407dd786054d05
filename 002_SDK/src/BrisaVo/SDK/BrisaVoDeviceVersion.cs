
/*
 * Lists the device generations the SDK distinguishes, plus a catch-all value for any compatible
 * device.
 */
namespace BrisaVo.SDK
{
    public enum BrisaVoDeviceVersion
    {
        EldeDex32V2,
        EldeDex32V3,
        EldeDex32V4,
        EldeDex64V4,

        AnyCompatibleDevice
    }
}
