/*
 * Marks each sensel whose values never decrease across the work frames, taken in list order.
 */
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;

namespace BrisaVo.Core.Calibration
{
  public class MonotonocityAnalyzer
  {

    public MonotonocityAnalyzer()
    {
    }

    public bool[,] GetPoints(IList<ICalibrationFrame> workFrames)
    {
      // Size comes from the first frame, so an empty list makes First throw.
      var size = workFrames.First().Size;
      var result = new bool[size.Width, size.Height];
      for (var x = 0; x < size.Width; x++)
      {
        for (var y = 0; y < size.Height; y++)
        {
          // prev starts at 0, so the first frame always passes; equal values count as upward, e.g.
          // 10, 20, 20 gives true and 10, 30, 25 gives false.
          ushort prev = 0;
          var allUpward = true;
          foreach (var frame in workFrames)
          {
            var curr = frame.Get(x, y);
            if (curr < prev)
            {
              allUpward = false;
              break;
            }
            prev = curr;
          }
          result[x, y] = allUpward;
        }
      }
      return result;
    }
  }
}
