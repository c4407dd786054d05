/// <summary>
/// The protocol a device speaks; the subclasses mark the network and the serial protocol.
/// </summary>
internal abstract class DeviceProtocol
{
}
