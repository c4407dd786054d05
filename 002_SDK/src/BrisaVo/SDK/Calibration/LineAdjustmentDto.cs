namespace BrisaVo.SDK.Calibration
{
    /// <summary>
    /// One row of a line-adjustment table: a target (odd cell) or load (even cell) reading.
    /// </summary>
    class LineAdjustmentDto
    {
        public int Gain { get; set; }
        public int Delay { get; set; }
        public int SenCell { get; set; }
        public double Ohm { get; set; }
        public double Raw { get; set; }
    }
}
