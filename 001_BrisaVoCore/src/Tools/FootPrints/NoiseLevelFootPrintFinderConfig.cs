/*
 * Holds the noise fraction used by NoiseLevelFootPrintFinder, which defaults to 0.05.
 */
namespace BrisaVo.Core.Tools.FootPrints
{
	public class NoiseLevelFootPrintFinderConfig
	{
		private double _noiseLevel = 0.05;

		public double NoiseLevel
		{
			get { return _noiseLevel; }
			set { _noiseLevel = value; }
		}
	}
}
