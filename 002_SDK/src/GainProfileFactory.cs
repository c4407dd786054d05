/*
 * Builds a gain compensator for a requested gain delay from the sample series in the adjustment
 * store. Each series is fitted with a linear regression, the fits are sorted by force and wrapped
 * in a ClosedLoopPolyFunction. An unknown gain delay falls back to the first stored entry, and an
 * empty store yields a null compensator.
 */
using BrisaVo.SDK.Models;
using System.Collections.Generic;
using System.Linq;

internal sealed class GainProfileFactory
{
	private readonly LinearRegression _linearRegression;
	private readonly AdjustmentStore _adjustmentStore;

	public GainProfileFactory(AdjustmentStore adjustmentStore)
	{
		_adjustmentStore = adjustmentStore;
		_linearRegression = new LinearRegression();
	}

	public GainCompensator CreateProfile(GainDelay gainDelay)
	{
		var function = GetPolyFunction(gainDelay);

		var result = function == null
			? null
			: new GainCompensator(function);

		return result;
	}

	private ClosedLoopPolyFunction GetPolyFunction(GainDelay gainDelay)
	{
		var availableGainDelayPoints = GetPoints(gainDelay);

		var result = availableGainDelayPoints == null
			? null
			: new ClosedLoopPolyFunction(availableGainDelayPoints
				.Select(p => _linearRegression.FitModel(p))
				.OrderBy(p => p.Force));

		return result;
	}

	private List<SampleSeries> GetPoints(GainDelay gainDelay)
	{
		// A key miss is not an error: any stored series are used, and null comes back only when
		// the store holds nothing.
		if (!_adjustmentStore.GetAdjustments().ContainsKey(gainDelay))
		{
			var firstAdaptable = _adjustmentStore.GetAdjustments().Any();
			return firstAdaptable
				? _adjustmentStore.GetAdjustments().First().Value
				: null;
		}

		return _adjustmentStore.GetAdjustments()[gainDelay];
	}
}
