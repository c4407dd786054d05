/*
 * Converts raw sensor samples to microsecond values through calibration tables held per gain and
 * delay. LoadMeasure takes over the tables and index maps and clears the cache. Each conversion
 * then gets a dense lookup array for its GainDelay, built on first use by BuildCalibration and
 * BuildLookupTable and kept until the next LoadMeasure. Conversions need LoadMeasure to run first,
 * since the tables and maps are unset before it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using BrisaVo.SDK.Calibration.RawToUsConverters;
using BrisaVo.SDK.Models;

internal sealed class RawToUsConverter : IRawToUsConverter
{
	private double frameScale;

	/// <summary>
	/// Lookup tables are built once per GainDelay and reused; LoadMeasure clears this
	/// cache.
	/// </summary>
	private readonly Dictionary<GainDelay, ushort[]> lookupCache = new Dictionary<GainDelay, ushort[]>();
	private ushort[,][,] calPoints;

	private SortedList<int, int> gainIndices;
	private SortedList<int, int> delayIndices;
	private List<int> ohms;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string name;

	public string GetName() { return name; }
	private void SetName(string value) { name = value; }

	public void ConvertRawToUs(IDataFrame frame)
	{
		var lookup = GetLookupTable(frame.GainDelay);
		var samples = frame.GetArray();
		
		for (int i = 0; i < samples.Length; i++)
		{
			samples[i] = Lookup(lookup, samples[i]);
		}

		// Samples are rewritten in the array that GetArray returned, then the frame is marked as
		// uS with the measure's scale.
		frame.Scale = frameScale;
		frame.Units = BrisaVoDataUnits.uS;
	}

	public double ConvertRawToUs(ushort rawValue, GainDelay gainDelay, bool raw)
	{
		var converter = GetLookupTable(gainDelay);
		var converted = Lookup(converter, rawValue);
		// With raw set, a value of 500 with a frameScale of 2 gives 250.
		return raw ? converted / frameScale : converted;
	}

	private ushort[] GetLookupTable(GainDelay gd)
	{
		if (!lookupCache.ContainsKey(gd))
		{
			var calibration = BuildCalibration(gd);
			var lookupTable = BuildLookupTable(calibration);
			lookupCache.Add(gd, lookupTable);
		}
		return lookupCache[gd];
	}

	private ushort[,] BuildCalibration(GainDelay gd)
	{
		int g1;
		int d1;
		FindBounds(gd, out g1, out var g2, out d1, out var d2);

		// A grid point present in the measure uses its stored table directly. Any other point
		// blends the four neighbouring tables, reusing column 0 of the first table.
		if (g1 == g2 && d1 == d2)
		{
			return calPoints[gainIndices[g1], delayIndices[d1]];
		}

		var lb = (ushort[,])calPoints[0, 0].Clone();
		for (int line = 0; line < lb.GetLength(0); line++)
		{
			var ohm = lb[line, 0];
			var time = InterpolateTime(ohm, gd, g1, g2, d1, d2);
			lb[line, 1] = Convert.ToUInt16(time);
		}
		return lb;
	}

	private ushort[] BuildLookupTable(ushort[,] calibration)
	{
		var maxohm = calibration[calibration.GetLength(0) - 1, 0];
		// The array is indexed by raw value, from 0 up to the last row's column 0.
		var lb = new ushort[maxohm + 1];
		for (int ohm = 0; ohm <= maxohm; ohm++)
		{
			var time = Interpolate(calibration, (ushort)ohm);
			lb[ohm] = Convert.ToUInt16(time);
		}
		return lb;
	}

	private double InterpolateTime(ushort ohm, GainDelay gainDelay, int t1, int t2, int r1, int r2)
	{
		var t11 = Interpolate(calPoints[gainIndices[t1], delayIndices[r1]], ohm);
		var t12 = Interpolate(calPoints[gainIndices[t1], delayIndices[r2]], ohm);
		var t21 = Interpolate(calPoints[gainIndices[t2], delayIndices[r1]], ohm);
		var t22 = Interpolate(calPoints[gainIndices[t2], delayIndices[r2]], ohm);

		// Weights are r minus each corner's log distance to the target, so nearer corners count
		// more. Take gains 2 and 8 at an exact delay with target 4: r = ln 4, each weight is ln 2,
		// and the result is the plain average.
		var r = Distance(t1, r1, t2, r2);
		var d11 = r - Distance(t1, r1, gainDelay.Gain, gainDelay.Delay);
		var d12 = r - Distance(t1, r2, gainDelay.Gain, gainDelay.Delay);
		var d21 = r - Distance(t2, r1, gainDelay.Gain, gainDelay.Delay);
		var d22 = r - Distance(t2, r2, gainDelay.Gain, gainDelay.Delay);

		var sumD = d11 + d12 + d21 + d22;
		var sum = t11 * d11 + t12 * d12 + t21 * d21 + t22 * d22;
		return sum / sumD;
	}

	private void FindBounds(GainDelay gainDelay, out int t1, out int t2, out int r1, out int r2)
	{
		// t1 ends on the largest key at or below the target and t2 on the first key at or above
		// it. With keys 1, 4 and 16, gain 6 gives 4 and 16, gain 4 gives 4 and 4, gain 20 throws,
		// and gain 0 gives 1 and 1.
		using (var iter = gainIndices.Keys.GetEnumerator())
		{
			iter.MoveNext();
			t1 = iter.Current;
			while (iter.Current < gainDelay.Gain)
			{
				t1 = iter.Current;
				if (!iter.MoveNext())
					throw new ArgumentOutOfRangeException("Gain value g" + gainDelay.Gain + " is out of supported range");
			}
			if (iter.Current == gainDelay.Gain)
				t1 = iter.Current;
			t2 = iter.Current;
		}

		using (var iter = delayIndices.Keys.GetEnumerator())
		{
			iter.MoveNext();
			r1 = iter.Current;
			while (iter.Current < gainDelay.Delay)
			{
				r1 = iter.Current;
				if (!iter.MoveNext())
					throw new ArgumentOutOfRangeException("Delay value " + gainDelay.Delay + " is out of supported range");
			}
			if (iter.Current == gainDelay.Delay)
				r1 = iter.Current;
			r2 = iter.Current;
		}
	}

	private double Distance(int gain1, int delay1, int gain2, int delay2)
	{
		// Log ratios make distance multiplicative, so 2 to 4 is as far as 4 to 8.
		var log1 = Math.Log(gain1 / (double)gain2);
		var log2 = Math.Log(delay1 / (double)delay2);
		var result = Math.Sqrt(log1 * log1 + log2 * log2);
		return result;
	}

	private ushort Lookup(ushort[] table, ushort rawValue)
	{
		// Raw values past the table's end take its last entry.
		var h = table.Length > rawValue ? table[rawValue] : table[table.Length - 1];
		return h;
	}

	private double Interpolate(ushort[,] calibration, ushort ohm)
	{
		var i1 = FindIndex(calibration, ohm);
		// i2 steps back one row when i1 lies above ohm, which gives a bracketing pair. An ohm
		// outside the rows returns the end row's value.
		var i2 = calibration[i1, 0] > ohm && i1 > 0 ? i1 - 1 : i1;

		if (i2 == i1)
			return calibration[i2, 1];

		double r1 = calibration[i2, 0];
		double r2 = calibration[i1, 0];
		double z1 = calibration[i2, 1];
		double z2 = calibration[i1, 1];
		var u = z1 + (z2 - z1) * (ohm - r1) / (r2 - r1);
		return u;
	}

	private int FindIndex(ushort[,] calibration, ushort ohm)
	{
		// Binary search that returns the exact row, or else the first row above ohm. With rows 0,
		// 100, 200, 300 and ohm 150, it ends with left 1 and right 2 and returns 2.
		var left = 0;
		var right = calibration.GetLength(0) - 1;
		int mid;
		do
		{
			mid = (left + right) / 2;
			if (ohm < calibration[mid, 0]) right = mid;
			else if (ohm > calibration[mid, 0]) left = mid;
			else
			{
				return mid;
			}
		} while (right - left > 1);
		return ohm == calibration[left, 0] ? left : right;
	}

	public void LoadMeasure(RawToUsMeasure measure)
	{
		lookupCache.Clear();
		frameScale = measure.FrameScale;
		calPoints = measure.CalPoints;
		gainIndices = measure.GainInd;
		delayIndices = measure.DelayInd;
		ohms = measure.Ohms;
		SetName(measure.Name);
	}

	public RawToUsMeasure ExportMeasure()
	{
		// The arrays and lists are shared with this converter, not copied.
		var measure = new RawToUsMeasure
				  {
					  FrameScale = frameScale,
					  CalPoints = calPoints,
					  GainInd = gainIndices,
					  DelayInd = delayIndices,
					  Name = GetName(),
					  Ohms = ohms
				  };
		return measure;
	}
}
