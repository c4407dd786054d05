namespace BrisaVo.SDK.Devices
{
    /// <summary>
    /// The port prefix of a network plate; the addresses follow it, separated by '|'.
    /// </summary>
    internal static class ConnectionNames
    {
        public const string CONST_NET_IP = "udp://";
    }
}
