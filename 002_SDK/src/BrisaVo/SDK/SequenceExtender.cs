/*
 * Extends an array of ushort readings until it reaches a given last index, continuing a straight
 * line through the last value and a reference value about one fifth of the way back from the end.
 * Arrays shorter than two become a constant array. Arrays that are already long enough come back
 * as a copy, not truncated.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace BrisaVo.SDK
{

internal sealed class SequenceExtender
{
	public SequenceExtender()
	{
	}

	public ushort[] ExtendSequence(ushort[] values, ushort lastIndex)
	{
		if (values.Length < 2)
		{
			ushort[] constant = CreateConstantSequence(values, lastIndex);

			return constant;
		}

		var extended = values.ToList();

		while (extended.Count <= lastIndex)
		{
			// Extrapolates from the original values, not the growing list, so every added point
			// lies on the same line; extended.Count is the index being filled.
			double next = Extrapolate(values, extended.Count);

			extended.Add(next.ToClampedUInt16());
		}

		ushort[] result = extended.ToArray();

		return result;
	}

	private ushort[] CreateConstantSequence(ushort[] values, ushort lastIndex)
	{
		var value = values.Length != 0 ? values[0] : (ushort)0;
		var result = new ushort[lastIndex + 1];

		for (int i = 0; i < result.Length; i++)
		{
			result[i] = value;
		}

		ushort[] sequence = result;

		return sequence;
	}

	private double Extrapolate(IReadOnlyList<ushort> values, double position)
	{
		int lastIndex = values.Count - 1;
		var lastValue = values[lastIndex];
		int referenceIndex = GetReferenceIndex(values);
		var referenceValue = values[referenceIndex];

		if (referenceValue == lastValue)
		{
			double constant = referenceValue;

			return constant;
		}

		// For 10, 20, 30, 40, 50 the last index is 4 and the reference index is 3, so position 5
		// gives 50 + 1 / 1 * 10 = 60 and position 6 gives 70. The ushort difference is computed as
		// int, so falling sequences give negative steps.
		var extrapolated = lastValue + (position - lastIndex) * 1d / (lastIndex - referenceIndex) * (lastValue - referenceValue);
		var result = extrapolated;

		return result;
	}

	private int GetReferenceIndex(IReadOnlyCollection<ushort> values)
	{
		// With fewer than five values the second-to-last value is the reference; with ten values
		// tail is 2 and the reference is index 7. The reference always comes before the last
		// index, so Extrapolate never divides by zero.
		int tail = values.Count / 5;

		if (tail == 0)
		{
			int previous = values.Count - 2;

			return previous;
		}

		int index = values.Count - 1 - tail;

		return index;
	}
}

}
