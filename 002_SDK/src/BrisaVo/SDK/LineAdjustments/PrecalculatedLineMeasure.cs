namespace BrisaVo.SDK.LineAdjustments
{
    /// <summary>
    /// The line error slope measured at one nominal target (µS).
    /// </summary>
    internal class PrecalculatedLineMeasure
    {
        public double NominalTarget { get; set; }

        public double SlopeOnIntercept { get; set; }
    }
}
