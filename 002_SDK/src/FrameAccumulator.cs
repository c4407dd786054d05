/*
 * Averages a run of raw frames pixel by pixel. Accumulate adds each matching frame into one int
 * sum per pixel and counts it. BuildFrame divides the sums by that count and wraps the result in a
 * frame stamped with the constructor's tick value and the gain delay of the last accepted frame.
 */
using BrisaVo.SDK;
using BrisaVo.SDK.Models;
using System;
using System.Drawing;

internal sealed class FrameAccumulator
{
  private readonly BrisaVoDataUnits brisaVoDataUnits;
  private readonly int[] sums;
  private readonly double scale;
  private int frameCounter;
  private readonly long dt;
  private GainDelay gainDelay;
  private readonly Size size;
  private readonly int length;

  public FrameAccumulator(Size size, long dt)
  {
    this.scale = 1.0;
    this.frameCounter = 0;
    this.size = size;
    this.length = this.size.Capacity();
    this.sums = new int[this.length];
    this.brisaVoDataUnits = BrisaVoDataUnits.RAW;
    this.dt = dt;
  }

  public int Accumulate(IDataFrame frame)
  {
    // A frame whose size differs, or that is not RAW at scale 1.0, gets -1 and changes nothing;
    // accepted frames return 0.
    if (frame.Size != this.size || frame.Units != this.brisaVoDataUnits || frame.Scale != this.scale)
      return -1;
    this.gainDelay = frame.GainDelay;
    ushort[] array = frame.ToArray();
    // The first frame overwrites the sums instead of adding to them, so the array needs no
    // clearing.
    if (this.frameCounter == 0)
    {
      for (int index = 0; index < this.length; ++index)
        this.sums[index] = (int) array[index];
    }
    else
    {
      for (int index = 0; index < this.length; ++index)
        this.sums[index] += (int) array[index];
    }
    ++this.frameCounter;
    return 0;
  }

  public IDataFrame BuildFrame()
  {
    if (this.frameCounter <= 0)
      return (IDataFrame) null;
    int length = this.sums.Length;
    ushort[] numArray = new ushort[length];
    switch (this.frameCounter)
    {
      case 1:
        for (int index = 0; index < length; ++index)
          numArray[index] = (ushort) this.sums[index];
        break;
      // Two frames are halved with alternating rounding of odd sums: the first odd sum rounds
      // down, the next rounds up, and so on, so sums 5, 7 and 9 give 2, 4 and 4.
      case 2:
        int num1 = 0;
        for (int index = 0; index < length; ++index)
        {
          if ((this.sums[index] & 1) == 0)
          {
            numArray[index] = (ushort) (this.sums[index] >> 1);
          }
          else
          {
            switch (num1)
            {
              case 1:
                numArray[index] = (ushort) ((this.sums[index] >> 1) + 1);
                num1 = 0;
                continue;
              default:
                numArray[index] = (ushort) (this.sums[index] >> 1);
                num1 = 1;
                continue;
            }
          }
        }
        break;
      // Three or more frames use integer division, which truncates, so a sum of 10 over 3 frames
      // gives 3.
      default:
        for (int index = 0; index < length; ++index)
          numArray[index] = (ushort) (this.sums[index] / this.frameCounter);
        break;
    }
    return (IDataFrame) new BrisaVo.SDK.Models.Frame(this.size, numArray, new DateTime(this.dt), this.gainDelay)
    {
      Scale = this.scale
    };
  }
}
