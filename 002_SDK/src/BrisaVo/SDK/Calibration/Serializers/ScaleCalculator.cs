/*
 * Derives a frame scale from a resistance in hundredths of an ohm: 60000 divided by 1e6/ohms.
 */
namespace BrisaVo.SDK.Calibration.Serializers
{
    class ScaleCalculator
    {
        public ScaleCalculator() { }

        public double CalcUsScale(double ohms) 
        {
            var timePerSymbol = 1.0e6 / (ohms / 100.0);
            var frameScale = 60000.0 / timePerSymbol;

            return frameScale; 
        }
    }
}
