using BrisaVo.SDK;
using BrisaVo.SDK.Serialization;
using BrisaVo.Core.Visualization;

namespace BrisaVo.Core.Visualization
{
	[SerializationGuid ( "96DF3DF9-EE74-4b69-AE01-62335C27A2FB" )]			// this  serialization GUID
	[SerializationVersion ( 1 )]												// version of serialized data. *MUST* be updated if fields are added/removed
	internal class SmoothLinearPalette : LinearPalette
	{
		#region Construction

		public SmoothLinearPalette ()
			: this ( 0, 100 ) // use different default values since min=max=0 is meaningless
		{
		}

		public SmoothLinearPalette ( double min, double max )
			: base ( min, max )
		{
		}


		protected SmoothLinearPalette ( MxSerializationInfo info )
			: base ( info )
		{
			init ();
		}

		#endregion

		#region Calculated colors

		protected override int calcArgbColor ( double val )
		{
			int ret;
			double fcolor;

			// values above the maximum are clamped to the maximum
			bool greater = val > _sMaxValue;

			// Values below the minimum are clamped to the minimum.
			if ( greater )
			{
				val = _sMaxValue;
			}
			else if ( val < _sMinValue )
			{
				val = _sMinValue;
			}

			// Equal bounds would make the divisor below zero, so this returns 0 without dividing.
			if ( _sMinValue == _sMaxValue )
			{
				ret = 0; // black
			}
			else
			{
				// fcolor in 0.0 .. 1.0 range
				fcolor = ( double ) ( val - _sMinValue ) / ( _sMaxValue - _sMinValue );

				// get corresponding integer index into lookup table of singular colors
				int colorIndex = ( int ) (fcolor * ( colors.Length - 1 ) );

				// The top colour is returned unblended because there is no following entry to
				// blend it with.
				if ( colorIndex == colors.Length - 1 )
				{
					ret = colors [ colorIndex ];
				}
				else
				{
					// lookup table position (in 0.0 .. 1.0 range)
					int nbreaks = colors.Length - 1;
					fcolor = ( fcolor - ( double ) ( colorIndex ) / nbreaks ) * nbreaks;

					// Channels are read as bits 16–23 (red), 8–15 (green) and 0–7 (blue).
					int r1 = ( colors [ colorIndex ] >> 16 ) & 0xFF;
					int r2 = ( colors [ colorIndex + 1 ] >> 16 ) & 0xFF;
					int r = r1 + (int)(fcolor * (r2 - r1));

					int g1 = (colors[colorIndex] >> 8) & 0xFF;
					int g2 = (colors[colorIndex + 1] >> 8) & 0xFF;
					int g = g1 + (int)(fcolor * (g2 - g1));

					int b1 = (colors[colorIndex]) & 0xFF;
					int b2 = (colors[colorIndex + 1]) & 0xFF;
					int b = b1 + (int)(fcolor * (b2 - b1));

					// The long literal is needed because 0xFF000000 does not fit in an int. Alpha
					// is always forced to 0xFF, whatever the palette entries hold.
					ret = (int)(0xFF000000L | r << 16 | g << 8 | b);
				}
			}

			return ret;
		}

		#endregion

		#region Copying

		/// <summary>
		/// The copy carries only MinValue and MaxValue.
		/// </summary>
		public override ColorPalette getCopy ()
		{
			ColorPalette clone = new SmoothLinearPalette ( MinValue, MaxValue );
			return clone;
		}

		#endregion
	}
}
