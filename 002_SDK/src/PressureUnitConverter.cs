/*
 * Supplies factors that callers multiply a pressure reading by to change its unit. A data unit is
 * first mapped to a pressure unit, and the factor is then taken from a fixed table keyed by source
 * and target. The same unit on both sides gives 1. Any pair the table does not list, including
 * every pair with Raw or uS, also gives 1, so the value passes through unchanged.
 */
using System;
using BrisaVo.SDK;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;

internal sealed class PressureUnitConverter : IUnitsConverter
{
	public PressureUnitConverter()
	{
	}

	public double Reciprocal(double value)
	{
		// Values within 1E-08 of zero give 0 instead of being divided. Any other value gives one
		// million divided by it, so 4 gives 250000.
		bool isZero = Math.Abs(value) < 1E-08;
		double result;
		if (isZero)
		{
			result = 0.0;
		}
		else
		{
			result = 1000000.0 / value;
		}
		return result;
	}

	/// <summary>
	/// Unknown and RAW both map to Raw; any other data unit throws EldedexException.
	/// </summary>
	private BrisaVoPressureUnits ToPressureUnits(BrisaVoDataUnits units)
	{
		BrisaVoPressureUnits result;
		switch (units)
		{
			case BrisaVoDataUnits.Unknown:
				result = BrisaVoPressureUnits.Raw;
				break;
			case BrisaVoDataUnits.PSI:
				result = BrisaVoPressureUnits.PSI;
				break;
			case BrisaVoDataUnits.uS:
				result = BrisaVoPressureUnits.uS;
				break;
			case BrisaVoDataUnits.RAW:
				result = BrisaVoPressureUnits.Raw;
				break;
			default:
				throw new EldedexException($"Unknown unit => {units}");
		}
		return result;
	}

	public double GetMultiplier(BrisaVoDataUnits from, BrisaVoPressureUnits to)
	{
		// Unknown and RAW arrive here as Raw, which has no table entries, so those inputs always
		// give 1.
		BrisaVoPressureUnits pressureUnits = ToPressureUnits(from);
		double multiplier = GetMultiplier(pressureUnits, to);
		return multiplier;
	}

	public double GetMultiplierFrom(BrisaVoPressureUnits from)
	{
		// The given unit is the source and PSI is the target, so atm gives 14.696.
		double multiplier = GetMultiplier(from, BrisaVoPressureUnits.PSI);
		return multiplier;
	}

	public double GetMultiplier(BrisaVoPressureUnits from, BrisaVoPressureUnits to)
	{
		double multiplier;
		bool same = from == to;
		double result;
		if (same)
		{
			result = 1.0;
		}
		else
		{
			// Stays 1 for any pair the switches below leave out.
			multiplier = 1.0;
			switch (from)
			{
				// Each reverse factor is its own constant. A PSI to kPa to PSI round trip
				// multiplies 6.8927 × 0.14508 ≈ 0.99999, not exactly 1.
				case BrisaVoPressureUnits.PSI:
				{
					switch (to)
					{
						case BrisaVoPressureUnits.mmHg:
							multiplier = 51.71;
							break;
						case BrisaVoPressureUnits.mmH2O:
							multiplier = 703.07;
							break;
						case BrisaVoPressureUnits.kPa:
							multiplier = 6.8927;
							break;
						case BrisaVoPressureUnits.atm:
							multiplier = 0.068046;
							break;
					}
					break;
				}
				case BrisaVoPressureUnits.mmHg:
				{
					switch (to)
					{
						case BrisaVoPressureUnits.PSI:
							multiplier = 0.01934;
							break;
						case BrisaVoPressureUnits.mmH2O:
							multiplier = 13.595;
							break;
						case BrisaVoPressureUnits.kPa:
							multiplier = 0.13328;
							break;
						case BrisaVoPressureUnits.atm:
							multiplier = 0.0013158;
							break;
					}
					break;
				}
				case BrisaVoPressureUnits.mmH2O:
				{
					switch (to)
					{
						case BrisaVoPressureUnits.PSI:
							multiplier = 0.001422;
							break;
						case BrisaVoPressureUnits.mmHg:
							multiplier = 0.07356;
							break;
						case BrisaVoPressureUnits.kPa:
							multiplier = 0.009807;
							break;
						case BrisaVoPressureUnits.atm:
							multiplier = 9.678E-05;
							break;
					}
					break;
				}
				case BrisaVoPressureUnits.kPa:
				{
					switch (to)
					{
						case BrisaVoPressureUnits.PSI:
							multiplier = 0.14508;
							break;
						case BrisaVoPressureUnits.mmHg:
							multiplier = 7.5028;
							break;
						case BrisaVoPressureUnits.mmH2O:
							multiplier = 101.972;
							break;
						case BrisaVoPressureUnits.atm:
							multiplier = 0.009869;
							break;
					}
					break;
				}
				// Converting 2 atm to mmHg returns 760, which the caller multiplies to get 1520.
				case BrisaVoPressureUnits.atm:
				{
					switch (to)
					{
						case BrisaVoPressureUnits.PSI:
							multiplier = 14.696;
							break;
						case BrisaVoPressureUnits.mmHg:
							multiplier = 760.0;
							break;
						case BrisaVoPressureUnits.mmH2O:
							multiplier = 10332.275;
							break;
						case BrisaVoPressureUnits.kPa:
							multiplier = 101.295;
							break;
					}
					break;
				}
			}
			result = multiplier;
		}
		return result;
	}
}
