namespace BrisaVo.SDK.Devices.DataPcb
{
    /// <summary>
    /// The memory map of the board: a two-byte read counter, then one byte each for the product
    /// id (ParameterA), ParameterB, the build flag (ParameterC) and a reserve byte. The layout is
    /// assumed; the code does not state it.
    /// </summary>
    internal class MemoryParseContext : IMemorySettings
    {
        public int CounterPosition => 0;
        public int CounterSize => 2;
        public int ParameterAPosition => 2;
        public int ParameterASize => 1;
        public int ParameterBPosition => 3;
        public int ParameterBSize => 1;
        public int ParameterCPosition => 4;
        public int ParameterCSize => 1;
        public int ReservePosition => 5;
        public int ReserveSize => 1;
    }
}
