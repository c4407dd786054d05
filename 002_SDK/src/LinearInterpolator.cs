using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// LinearInterpolator calculates function using fixed data points
/// instead of polynomial it used linear interpolation
/// wave the last two points, as extrapolation is not working with linear interal
/// </summary>
/// <seealso cref="CorrectionCurve" />
internal sealed class LinearInterpolator : CorrectionCurve
{
	/// <summary>
	/// Both lists are sorted by x and equal in length; Calculate relies on this for BinarySearch
	/// and indexing.
	/// </summary>
	private readonly List<double> _xAxis;
	private readonly List<double> _yAxis;

	/// <summary>
	/// Initializes in instance of the <see cref="LinearInterpolator" /> class.
	/// </summary>
	/// <param name="map">The map.</param>
	public LinearInterpolator(IEnumerable<KeyValuePair<double, double>> map)
	{
		// First throws on an empty map, so at least one point is required.
		var unordered = map
			.OrderBy(p => p.Key)
			.ToList();

		var first = unordered.First();
		// When the lowest x is above zero, a point at x 0 with the first y is added, so the curve
		// is flat from zero to the first known x.
		if (first.Key > 0.00001)
		{
			unordered.Insert(0, new KeyValuePair<double, double>(0, first.Value));
		}

		_xAxis = unordered.Select(p => p.Key)
			.ToList();

		_yAxis = unordered.Select(p => p.Value)
			.ToList();
	}

	/// <summary>
	/// Interpolates the specified value.
	/// </summary>
	/// <param name="value">The value.</param>
	/// <returns>A <see cref="double"/> that represents the interpolated value.</returns>
	public double Interpolate(double value) => Calculate(value);

	/// <summary>
	/// Gets the x axis.
	/// </summary>
	/// <returns>A <see cref="IReadOnlyCollection{Double}"/> that represents the x axis of the curve.</returns>
	public IReadOnlyCollection<double> GetKnownX()
	{
		return _xAxis.AsReadOnly();
	}

	private double Calculate(double value)
	{
		// Outside the known range the end y values are returned, and there is no extrapolation.
		if (value > _xAxis.Last())
		{
			return _yAxis.Last();
		}

		if (value < _xAxis.First())
		{
			return _yAxis.First();
		}

		var index = _xAxis.BinarySearch(value);
		if (index >= 0)
		{
			return _yAxis[index];
		}

		// The bitwise complement of a negative BinarySearch result is the index of the first
		// larger x; the range checks ensure a previous element exists. With x 0,10 and y 0,5,
		// value 4 gives 2.
		var next = ~index;
		var previous = next - 1;
		var y = _yAxis[previous] + (_yAxis[next] - _yAxis[previous]) / (_xAxis[next] - _xAxis[previous]) * (value - _xAxis[previous]);

		return y;
	}
}
