/// <summary>
/// Internal sealed DeviceProtocol subclass that adds no members of its own.
/// </summary>
internal sealed class DefaultBaseComponent : DeviceProtocol
{
}
