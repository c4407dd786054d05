/*
 * Fills each flagged pixel in place with the rounded mean of the unflagged pixels in its 3x3
 * window, scanning the frame row by row.
 */
namespace BrisaVo.SDK
{
    using BrisaVo.SDK.Models;
    using System;

    class PointHealer
    {
        public PointHealer()
        {
        }

        public void Heal(FrameMask badData, IDataFrame data)
        {
            for (int y = 0; y < data.Height; y++)
            {
                for (int x = 0; x < data.Width; x++)
                {
                    if (badData.Get(x, y) == true)
                    {
                        // The centre is flagged, so it is never added to its own window's sum.
                        data.Set(x, y, 0);
                        int count = 0;
                        double sum = 0;
                        for (int yy = y - 1; yy <= y + 1; yy++)
                        {
                            for (int xx = x - 1; xx <= x + 1; xx++)
                            {
                                // Pixels healed earlier in the scan are still flagged in the mask,
                                // so their new values are never used as inputs.
                                if (yy >= 0 && xx >= 0 && yy < data.Height && xx < data.Width && badData.Get(xx, yy) == false)
                                {
                                    sum += data.Get(xx, yy);
                                    count++;
                                }
                            }
                        }
                        // Rounds to nearest, e.g. neighbours 10 and 11 give 10.5 + 0.5 = 11.
                        var newValue = (ushort)(sum / (double)count + 0.5);
                        data.Set(x, y, newValue);
                    }
                }
            }
        }
    }
}
