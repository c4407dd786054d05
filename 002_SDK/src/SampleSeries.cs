using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// One series of samples at a single force, holding three parallel value lists.
/// </summary>
internal sealed class SampleSeries
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly double _force;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private List<double> _average = new List<double>();

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private List<double> _errorRel = new List<double>();

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private List<double> _errorAbs = new List<double>();

	/// <summary>
	/// Initializes a new instance of the <see cref="SampleSeries"/> class.
	/// </summary>
	/// <param name="force">The force.</param>
	public SampleSeries(double force)
	{
		_force = force;
	}

	/// <summary>
	/// Gets the force.
	/// </summary>
	/// <value>
	/// The force.
	/// </value>
	public double GetBaseValue() => _force;

	/// <summary>
	/// Gets or sets the average value.
	/// </summary>
	/// <value>
	/// The average.
	/// </value>
	public List<double> GetPrimaryValues() => _average;
	/// <summary>
	/// Each setter replaces the list reference, and the getters return the live list, so edits by
	/// callers show here.
	/// </summary>
	public void SetPrimaryValues(List<double> average) => _average = average;

	/// <summary>
	/// Gets or sets the relative error.
	/// </summary>
	/// <value>
	/// The relative error.
	/// </value>
	public List<double> GetSecondaryValues() => _errorRel;
	public void SetSecondaryValues(List<double> errorRel) => _errorRel = errorRel;

	/// <summary>
	/// Gets or sets the absolute error.
	/// </summary>
	/// <value>
	/// The absolute error.
	/// </value>
	public List<double> GetTertiaryValues() => _errorAbs;
	public void SetTertiaryValues(List<double> errorAbs) => _errorAbs = errorAbs;
}
