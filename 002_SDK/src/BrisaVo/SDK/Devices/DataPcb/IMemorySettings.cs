namespace BrisaVo.SDK.Devices.DataPcb
{
    /// <summary>
    /// Where each value lies in the memory block a board returns, as byte offsets and sizes
    /// (the reply is hex text, two characters a byte).
    /// </summary>
    public interface IMemorySettings
    {
        int CounterPosition { get; }
        int CounterSize { get; }
        int ParameterAPosition { get; }
        int ParameterASize { get; }
        int ParameterBPosition { get; }
        int ParameterBSize { get; }
        int ParameterCPosition { get; }
        int ParameterCSize { get; }
        int ReservePosition { get; }
        int ReserveSize { get; }
    }
}
