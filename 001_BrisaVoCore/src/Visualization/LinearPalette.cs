/*
 * Maps numeric values to ARGB colours through a lookup table built from the inherited colour list,
 * with one extra slot holding the auxiliary colour.
 */
using BrisaVo.SDK.Serialization;

namespace BrisaVo.Core.Visualization
{
	[SerializationVersion(1)]
    [SerializationGuid("64990239-1505-45ce-84AB-48866DEA6BC1")]
    internal class LinearPalette : ColorPalette
	{
		protected int[] detailedColors;

		public LinearPalette() : this(0, 100) {}

		public LinearPalette(double minValue, double maxValue)
		{
			this.minValue = minValue;
			this.maxValue = maxValue;
			detailedColors = new int[_sMaxValue + 2];
			init();
		}

		protected LinearPalette(MxSerializationInfo info) : base(info)
		{
			init();
		}

		/// <summary>
		/// Scales x to 0..10 across _sMinValue.._sMaxValue, then rounds up unless t is within 0.001
		/// above an integer. So t=5.2 picks colors[6] and t=5.0 picks colors[5].
		/// </summary>
		protected virtual int calcArgbColor(double x)
		{
			if (x > _sMaxValue) x = _sMaxValue;
			double t = 10*(x - _sMinValue)/(_sMaxValue - _sMinValue);
			int argb = colors[(int) (t + 0.999)];
			return argb;
		}

		public override int getArgbColor(double val)
		{
		    // Values below minValue or above maxValue use the end entries. All others index the
		    // table by val*scale.
		    return val < minValue ? detailedColors[_sMinValue] : val > maxValue ? detailedColors[_sMaxValue] : detailedColors[(int) (val*scale)];
		}

	    protected override void init()
		{
			detailedColors = new int[_sMaxValue + 2];
			for (int i = _sMinValue; i <= _sMaxValue; i++)
			{
				detailedColors[i] = calcArgbColor(i);
			}
			detailedColors[_sMaxValue + 1] = getAuxiliaryColor().ToArgb();
		}

		public override ColorPalette getCopy()
		{
			ColorPalette cp = new LinearPalette(MinValue, MaxValue);
			return cp;
		}
	}
}
