using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Api
{
    /// <summary>
    /// Makes devices from settings, from serialized data or as copies.
    /// </summary>
    public interface IDeviceFactory
    {
        IDevice Create(MxSerializationInfo info);

        IDevice Create(IDevice source);

        IDevice CreateFromSettings(EldedexSettings eldedexSettings);
    }
}
