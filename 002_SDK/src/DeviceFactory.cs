/*
 * Creates EldedexDevice instances in three ways: from serialized data, as a copy of an existing
 * device, or from settings.
 */
using System;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Serialization;

internal sealed class DeviceFactory : IDeviceFactory
{

    public DeviceFactory()
    {
    }

    public IDevice Create(MxSerializationInfo info)
    {
        IDevice device = new EldedexDevice(info);
        return device;
    }

    /// <summary>
    /// Only an EldedexDevice can be copied. Any other IDevice, or null, throws
    /// InvalidOperationException before a copy is made.
    /// </summary>
    public IDevice Create(IDevice source)
    {
        EldedexDevice original = source as EldedexDevice;
        bool unsupported = !(original != null);
        if (unsupported)
        {
            throw new InvalidOperationException(StringPool.GetString(-854587884));
        }

        IDevice device = new EldedexDevice(original);
        return device;
    }

    public IDevice CreateFromSettings(EldedexSettings eldedexSettings)
    {
        IDevice device = new EldedexDevice(eldedexSettings);
        return device;
    }
}
