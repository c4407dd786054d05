using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Models;
using static System.Math;

/// <summary>
/// Locates where creep starts and ends in a series of calibration frames and rebases frame times,
/// in seconds, onto the chosen start.
/// </summary>
internal sealed class CreepCalculator
{
	private readonly PolyFit _polyFit;

	public CreepCalculator()
	{
		_polyFit = new PolyFit();
	}

	/// <summary>
	/// Creates the actual creep points from the specified Creep Calibration Frames.
	/// </summary>
	/// <param name="frames">The creep calibration frames.</param>
	/// <param name="creepConfig">The creep configuration.</param>
	/// <returns><see cref="IList{T}"/> of <see cref="CalibrationFrameWrapper"/>.</returns>
	/// <exception cref="WarningException">Unable to find start frame</exception>
	public IList<CalibrationFrameWrapper> CreateCreepPoints(IList<ICalibrationFrame> frames, CreepConfig creepConfig)
	{
		// Each frame gets its own wrapper, so the dark, reference and noise levels set below are
		// written to the wrapper and never to the frame.
		var points = frames.Select(frame => new CalibrationFrameWrapper(frame))
			.ToList();

		// The range setting selects one of three paths; any value matching neither pool string
		// falls through to rebasing all frames from the first.
		var result = creepConfig.CreepFrameRange == StringPool.GetString(-854586715)
			? CreateCreepPoints(points, creepConfig)
			: creepConfig.CreepFrameRange == StringPool.GetString(-854586703)
				? CreateCreepPoints(points, creepConfig.ActiveMask)
				: CreateCreepPoints(points);

		return result;
	}

	private IList<CalibrationFrameWrapper> CreateCreepPoints(IList<CalibrationFrameWrapper> points, CreepConfig creepConfig)
	{
		SetValues(points, creepConfig.ActiveMask);

		// Throws a WarningException when no start or end is found, so a series too short for the
		// 10-point windows fails instead of returning empty.
		var startIndex = GetCreepStart(points);
		var lastIndex = GetEndIndex(points, startIndex);

		// Times are measured from the creep start, but the result is cut at the end index, so its
		// first time is usually above zero.
		SetTimePoints(points, startIndex);
		var result = points.Skip(lastIndex).ToList();

		// A nonzero first time means the kept series has no point at time zero; with ZeroFrame
		// set, a linear fit supplies one at the front.
		var hasNoZero = creepConfig.ZeroFrame && Abs(result.First().GetNoiseLevel()) > 0.00001;

		if (hasNoZero)
		{
			var creepPoint = _polyFit.GetLinear(result);
			result.Insert(0, creepPoint);
		}

		return result;
	}

	/// <summary>
	/// Creates the creep points.
	/// </summary>
	/// <param name="points">The points.</param>
	/// <param name="mask">The mask.</param>
	/// <returns></returns>
	/// <exception cref="WarningException">Unable to find start frame</exception>
	private IList<CalibrationFrameWrapper> CreateCreepPoints(IList<CalibrationFrameWrapper> points, FrameMask mask)
	{
		SetValues(points, mask);

		var startIndex = GetCreepStart(points);
		// The search begins one past the start here, so the earliest possible end is two frames
		// after it, one more than on the other path.
		var lastIndex = GetEndIndex(points, startIndex + 1);

		// Unlike the other path, times are rebased on the end frame, so the first returned point
		// sits at exactly zero seconds.
		SetTimePoints(points, lastIndex);
		var result = points.Skip(lastIndex).ToList();

		return result;
	}

	/// <summary>
	/// Creates the creep points.
	/// </summary>
	/// <param name="points">The points.</param>
	/// <returns></returns>
	private IList<CalibrationFrameWrapper> CreateCreepPoints(IList<CalibrationFrameWrapper> points)
	{
		// No detection on this path: every frame is kept and timed from the first frame.
		SetTimePoints(points, 0);

		return points;
	}

	/// <summary>
	/// Sets the values.
	/// </summary>
	/// <param name="points">The points.</param>
	/// <param name="mask">The mask.</param>
	private void SetValues(IList<CalibrationFrameWrapper> points, FrameMask mask)
	{
		// Averages must all be updated first, because the loop below reads each point's
		// neighbours.
		ListExtensions.ForEachItem(points, p => p.UpdateAverage(mask));

		// The first and last points lack a neighbour on one side, so they keep whatever dark and
		// reference levels they had.
		for (var i = 1; i < points.Count - 1; i++)
		{
			SetNominalValue(points, i);
			SetValueDelta(points, i);
		}
	}

	/// <summary>
	/// Sets the time points.
	/// </summary>
	/// <param name="points">The points.</param>
	/// <param name="startIndex">The start index.</param>
	private void SetTimePoints(IList<CalibrationFrameWrapper> points, int startIndex)
	{
		var first = points[startIndex].GetFrame().TimeStamp;
		foreach (var point in points.Skip(startIndex))
		{
			var timePoint = (point.GetFrame().TimeStamp - first).TotalSeconds;
			point.SetNoiseLevel(timePoint);
		}
	}

	/// <summary>
	/// Gets the end index.
	/// </summary>
	/// <param name="points">The points.</param>
	/// <param name="startIndex">The lastEnd index.</param>
	/// <returns></returns>
	/// <exception cref="WarningException">Unable to find end frame</exception>
	private int GetEndIndex(IList<CalibrationFrameWrapper> points, int startIndex)
	{
		// The last index is skipped so a candidate always has at least one following point.
		for (var i = startIndex + 1; i < points.Count - 1; i++)
		{
			if (!IsCreepEnd(points, i))
				continue;

			return i;
		}

		throw new WarningException("Can not find creep end");
	}

	/// <summary>
	/// see formula 3.9
	/// </summary>
	/// <param name="points"></param>
	/// <param name="i"></param>
	/// <returns></returns>
	private bool IsCreepEnd(IList<CalibrationFrameWrapper> points, int i)
	{
		var point = points[i];

		// can not be end of creep
		if (point.GetDarkLevel() >= 0)
			return false;

		if (!HasPlateau(points, i))
			return false;

		// The five points after and before must have dark levels with the same sign;
		// nextSum/currentSum at or below 0.2 means that beyond the end the dark level falls to a
		// fifth or less.
		var nextSum = GetNextPoints(points, i, 5).Sum(p => p.GetDarkLevel());
		var currentSum = GetPreviousPoints(points, i, 5).Sum(p => p.GetDarkLevel());

		// current has to be bigger than 5 x next points
		if (nextSum / currentSum > 0.2)
			return false;

		// current must not be close to zero
		var nomSum = GetPreviousPoints(points, i, 5).Sum(p => p.GetReferenceLevel());
		// The summed change over the last five frames must exceed 5% of the current average; for
		// an average of 200 it must be above 10.
		var result = nomSum / point.GetRawAverage() > 0.05;

		return result;
	}

	/// <summary>
	/// Gets the next points.
	/// </summary>
	/// <param name="points">The points.</param>
	/// <param name="index">The index.</param>
	/// <param name="number">The number.</param>
	/// <returns></returns>
	private IEnumerable<CalibrationFrameWrapper> GetNextPoints(IList<CalibrationFrameWrapper> points, int index, int number)
	{
		// Takes up to number points after index, dropping those past the end; near the end fewer
		// are returned.
		return Enumerable.Range(index + 1, number)
			.Where(i => i < points.Count)
			.Select(i => points[i])
			.ToList();
	}

	/// <summary>
	/// Gets the creep start.
	/// </summary>
	/// <param name="points">The points.</param>
	/// <returns></returns>
	/// <exception cref="WarningException">Unable to find start frame</exception>
	private int GetCreepStart(IList<CalibrationFrameWrapper> points)
	{
		// Starts at 2 because SetValues leaves index 0 without a dark level, so index 1 has no
		// earlier point to compare against.
		for (var i = 2; i < points.Count - 1; i++)
		{
			if (!IsCreepStart(points, i))
				continue;

			return i;
		}

		throw new WarningException("Can not find creep start.");
	}

	/// <summary>
	/// Determines whether [is creep start].
	/// </summary>
	/// <param name="points">The points.</param>
	/// <param name="i">The index.</param>
	/// <returns>
	///   <c>true</c> if [is creep start] [the specified index]; otherwise, <c>false</c>.
	/// </returns>
	private bool IsCreepStart(IList<CalibrationFrameWrapper> points, int i)
	{
		// The average five frames later must exceed 1.5 times the current one: with 100 now, above
		// 150 then.
		const double minimumPercentage = 1.5;

		// short cut to improve performance
		if (!IsInPlateauCreepStart(points, i))
			return false;

		var value = points[i].GetRawAverage();

		// Candidates lacking five following frames are refused instead of read out of range.
		var index = i + 5;
		if (index >= points.Count)
			return false;

		var percentage = points[index].GetRawAverage() / value;

		return percentage > minimumPercentage;
	}

	private bool IsInPlateauCreepStart(IList<CalibrationFrameWrapper> points, int i)
	{
		// Max and Min throw on an empty window; with i at least 2 and i below Count minus 1,
		// neither window is empty.
		var previousMax = GetPreviousPoints(points, i, 10).Max(p => p.GetDarkLevel());
		var nextMax = GetNextPoints(points, i, 10).Max(p => p.GetDarkLevel());

		var point = points[i].GetDarkLevel();
		var result = point >= previousMax && point >= nextMax;

		return result;
	}

	private bool HasPlateau(IList<CalibrationFrameWrapper> points, int i)
	{
		var previuosMin = GetPreviousPoints(points, i, 10).Min(p => p.GetDarkLevel());
		var nextMin = GetNextPoints(points, i, 10).Min(p => p.GetDarkLevel());

		var point = points[i].GetDarkLevel();
		var result = point <= previuosMin && point <= nextMin;

		return result;
	}

	/// <summary>
	/// Gets the previous points.
	/// </summary>
	/// <param name="points">The points.</param>
	/// <param name="index">The index.</param>
	/// <param name="number">The number.</param>
	/// <returns></returns>
	private IEnumerable<CalibrationFrameWrapper> GetPreviousPoints(IList<CalibrationFrameWrapper> points, int index, int number)
	{
		// Index 0 is always dropped, with i - number below 1; at index 3 with number 10 only
		// indices 1 and 2 are returned.
		return Enumerable.Range(index - number, number)
			.Where(i => i > 0)
			.Select(i => points[i])
			.ToList();
	}

	/// <summary>
	/// A second difference of the three averages over (span² + 4)^1.5, scaled by 1000; with 10, 20,
	/// 40 the result is 1000 × 10 / 404^1.5 ≈ 1.23.
	/// </summary>
	private double GetNominalValue(double previous, double current, double next)
	{
		var first = Pow(next - previous, 2) + 4;
		first = Pow(first, 1.5);

		var second = 1000 * (next + previous - 2 * current) / first;
		return second;
	}

	/// <summary>
	/// Sets the nominal value.
	/// </summary>
	/// <param name="points">The points.</param>
	/// <param name="i">The i.</param>
	private void SetNominalValue(IList<CalibrationFrameWrapper> points, int i)
	{
		var previous = points[i - 1];
		var point = points[i];
		var next = points[i + 1];

		point.SetDarkLevel(GetNominalValue(previous.GetRawAverage(), point.GetRawAverage(), next.GetRawAverage()));
	}

	/// <summary>
	/// Sets the value delta.
	/// </summary>
	/// <param name="points">The points.</param>
	/// <param name="i">The i.</param>
	private void SetValueDelta(IList<CalibrationFrameWrapper> points, int i)
	{
		var previous = points[i - 1];
		var point = points[i];

		point.SetReferenceLevel(point.GetRawAverage() - previous.GetRawAverage());
	}
}
