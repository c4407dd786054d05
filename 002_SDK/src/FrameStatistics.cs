/*
 * Holds a start and end row, a step count and a low and high level. Each getter or setter reads or
 * writes one field directly, and nothing checks that start precedes end or that low is below high.
 */
using System.Diagnostics;

internal sealed class FrameStatistics
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private int _startRow;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private int _endRow;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private int _stepCount;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private double _lowLevel;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private double _highLevel;

  public int GetStartRow() => this._startRow;

  public void SetStartRow(int value) => this._startRow = value;

  public int GetEndRow() => this._endRow;

  public void SetEndRow(int value) => this._endRow = value;

  public int GetStepCount() => this._stepCount;

  public void SetStepCount(int value) => this._stepCount = value;

  public double GetLowLevel() => this._lowLevel;

  public void SetLowLevel(double value) => this._lowLevel = value;

  public double GetHighLevel() => this._highLevel;

  public void SetHighLevel(double value) => this._highLevel = value;
}
