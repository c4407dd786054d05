/*
 * Turns line-adjustment measures taken in ohms and raw counts into sample series, grouped by gain
 * and delay. Nominal ohm values go through the pressure converter's reciprocal. Raw readings go
 * through the supplied converter's ConvertRawToUs with the gain and delay of their own group.
 */
using System.Collections.Generic;
using System.Linq;

using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Calibration.RawToUsConverters;
using BrisaVo.SDK.Models;


namespace BrisaVo.SDK
{

internal sealed class LineAdjustmentConverter
{
	private readonly PressureUnitConverter pressureConverter;

	public LineAdjustmentConverter()
	{
		pressureConverter = new PressureUnitConverter();
	}

	public AdjustmentStore ConvertLineAdjustment(LineAdjustmentMeasureSetInOhm measureSet, IRawToUsConverter converter)
	{
		AdjustmentStore store = new AdjustmentStore();
		
		// Keeps one list per gain/delay key, in the same order as its measures; ToDictionary
		// throws if the same key appears twice.
		store.SetAdjustments(measureSet.GainDelays.ToDictionary(d => d.Key, d => ConvertMeasures(d.Value, converter, d.Key)));

		AdjustmentStore result = store;

		return result;
	}

	private List<SampleSeries> ConvertMeasures(IEnumerable<LineAdjustmentMeasureInOhm> measures, IRawToUsConverter converter, GainDelay gainDelay)
	{
		List<SampleSeries> result = measures.Select(d => ConvertMeasure(d, converter, gainDelay)).ToList();

		return result;
	}

	private SampleSeries ConvertMeasure(LineAdjustmentMeasureInOhm measure, IRawToUsConverter converter, GainDelay gainDelay)
	{
		// The reciprocal of the nominal target becomes the series' base value, which
		// LinearRegression uses as the range minimum, treating secondary values as x and primary
		// values as y.
		SampleSeries series = new SampleSeries(pressureConverter.Reciprocal(measure.NominalTargetInOhm));

		series.SetSecondaryValues(measure.NominalLoadsInOhm.Select(d => pressureConverter.Reciprocal(d)).ToList());
		series.SetPrimaryValues(measure.RealTargetsInRaw.Select(d => ConvertValue(d, converter, gainDelay)).ToList());
		series.SetTertiaryValues(measure.RealLoadsInRaw.Select(d => ConvertValue(d, converter, gainDelay)).ToList());

		SampleSeries result = series;

		return result;
	}

	private double ConvertValue(double value, IRawToUsConverter converter, GainDelay gainDelay)
	{
		// Convert.ToUInt16 rounds to the nearest integer with ties to even, so 12.5 becomes 12 and
		// 13.5 becomes 14; values outside 0 to 65535 throw OverflowException.
		double converted = converter.ConvertRawToUs(System.Convert.ToUInt16(value), gainDelay, true);
		double result = converted;

		return result;
	}
}

}
