/*
 * Internal settings contract exposing a TransformationMask and the maximum raw ushort value.
 */
namespace BrisaVo.SDK.Devices
{
    internal interface IDeviceSettings
    {
        TransformationMask TransformMask { get; }
        ushort MaxRawValue { get; }
    }
}
