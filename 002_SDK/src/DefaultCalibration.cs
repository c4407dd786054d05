/// <summary>
/// Adds nothing to DeviceProtocol; it is an empty sealed subclass.
/// </summary>
internal sealed class DefaultCalibration : DeviceProtocol
{
}
