/*
 * Wraps a calibration frame together with the pixel array read from it at construction, plus
 * levels and a scale factor that other code stores here. The only value this class computes itself
 * is the raw average, which is the frame's masked average scaled by the frame's Scale.
 */
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Extensions;
using BrisaVo.SDK.Models;
using System.Diagnostics;
using System.Drawing;

internal sealed class CalibrationFrameWrapper
{
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly ICalibrationFrame _frame;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private readonly ushort[] _pixels;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private double _rawAverage;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private double _darkLevel;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private double _referenceLevel;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private double _noiseLevel;
  [DebuggerBrowsable(DebuggerBrowsableState.Never)]
  private float _scaleFactor;

  public CalibrationFrameWrapper(ICalibrationFrame frame)
  {
    this._frame = frame;
    // The array is fetched once here. GetData returns this same reference, whereas GetFrameData
    // calls GetArray again on every call.
    this._pixels = frame.GetArray();
  }

  public ICalibrationFrame GetFrame() => this._frame;

  public ushort[] GetData() => this._pixels;

  public double GetRawAverage() => this._rawAverage;

  private void SetRawAverage(double value) => this._rawAverage = value;

  public double GetDarkLevel() => this._darkLevel;

  public void SetDarkLevel(double value) => this._darkLevel = value;

  public double GetReferenceLevel() => this._referenceLevel;

  public void SetReferenceLevel(double value) => this._referenceLevel = value;

  public double GetNoiseLevel() => this._noiseLevel;

  public void SetNoiseLevel(double value) => this._noiseLevel = value;

  public float GetScaleFactor() => this._scaleFactor;

  public void SetScaleFactor(float value) => this._scaleFactor = value;

  public Size GetSize() => this.GetFrame().Size;

  public ushort[] GetFrameData() => this.GetFrame().GetArray();

  public void UpdateAverage(FrameMask mask) => this.SetRawAverage(this.ComputeAverage(mask, true));

  /// <summary>
  /// Averages the frame's pixels under the mask as a ushort. With alreadyScaled true the result is
  /// multiplied by the frame's Scale, so an average of 200 at Scale 0.5 gives 100.0; otherwise
  /// 200.0 is returned.
  /// </summary>
  public double ComputeAverage(FrameMask mask, bool alreadyScaled)
  {
    ushort average = FrameExtension.GetAverage((IDataFrame) this.GetFrame(), mask);
    return alreadyScaled ? (double) average * (double) this.GetFrame().Scale : (double) average;
  }
}
