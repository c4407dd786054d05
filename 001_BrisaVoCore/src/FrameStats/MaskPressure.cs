namespace BrisaVo.Core.FrameStats
{
    /// <summary>
    /// Pressure summed over a mask and the number of its sensels that carry pressure.
    /// </summary>
    public class MaskPressure
    {
        public MaskPressure(double pressure, int senselCount)
        {
            Pressure = pressure;
            SenselCount = senselCount;
        }

        public double Pressure { get; }

        public int SenselCount { get; }
    }
}
