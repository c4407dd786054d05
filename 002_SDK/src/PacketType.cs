/// <summary>
/// The kind of a short control packet from a network plate.
/// </summary>
internal enum PacketType
{
    StreamInit,
    Acknowledge,
    Status,
    Parameter,
    Frame,
    Error,
    Info,
    StreamStop,
    StreamStart,
    Unknown
}
