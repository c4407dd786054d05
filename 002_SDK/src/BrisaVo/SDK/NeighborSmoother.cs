/*
 * Replaces each pixel flagged in a mask with the rounded mean of its unflagged neighbours, using
 * the four direct neighbours and, if asked, the four diagonal ones too. Results are first built in
 * a clone of the frame and then copied back, so the caller's frame object is changed in place.
 * Pixels that are not flagged keep their values.
 */
namespace BrisaVo.SDK
{
    using BrisaVo.SDK.Models;

    class NeighborSmoother
    {
        public NeighborSmoother()
        {
        }

        public void Smooth(FrameMask badData, bool smoothDiagonaly, IDataFrame data)
        {
            // The clone is the output buffer; neighbour values are read from the unchanged data
            // while it fills.
            var newData = data.Clone();
            for (int x = 0; x < data.Width; x++)
            {
                for (int y = 0; y < data.Height; y++)
                {
                    if (badData.Get(x, y) == false)
                    {
                        newData.Set(x, y, data.Get(x, y));
                        continue;
                    }

                    // Neighbours are counted only if they are inside the frame and not flagged
                    // themselves, so edge pixels average over fewer values.
                    int summ = 0;
                    int count = 0;

                    if (x - 1 >= 0 && badData.Get(x - 1, y) == false)
                    {
                        summ += data.Get(x - 1, y);
                        count++;
                    }
                    if (y + 1 < data.Height && badData.Get(x, y + 1) == false)
                    {
                        summ += data.Get(x, y + 1);
                        count++;
                    }
                    if (x + 1 < data.Width && badData.Get(x + 1, y) == false)
                    {
                        summ += data.Get(x + 1, y);
                        count++;
                    }
                    if (y - 1 >= 0 && badData.Get(x, y - 1) == false)
                    {
                        summ += data.Get(x, y - 1);
                        count++;
                    }

                    if (smoothDiagonaly == true)
                    {
                        if (x - 1 >= 0 && y - 1 >= 0 && badData.Get(x - 1, y - 1) == false)
                        {
                            summ += data.Get(x - 1, y - 1);
                            count++;
                        }
                        if (x - 1 >= 0 && y + 1 < data.Height && badData.Get(x - 1, y + 1) == false)
                        {
                            summ += data.Get(x - 1, y + 1);
                            count++;
                        }
                        if (x + 1 < data.Width && y - 1 >= 0 && badData.Get(x + 1, y - 1) == false)
                        {
                            summ += data.Get(x + 1, y - 1);
                            count++;
                        }
                        if (x + 1 < data.Width && y + 1 < data.Height && badData.Get(x + 1, y + 1) == false)
                        {
                            summ += data.Get(x + 1, y + 1);
                            count++;
                        }
                    }
                    // The result is rounded to nearest by adding 0.5 before the ushort cast, e.g.
                    // neighbours 3 and 4 give 3.5 + 0.5 = 4. If no neighbour qualifies, because
                    // all are flagged or the frame is 1x1, the pixel keeps its original value.
                    newData.Set(x, y, count > 0 ? (ushort)((double)summ / (double)count + 0.5) : data.Get(x, y));
                }
            }

            // Writes every pixel back into the caller's frame, including the unchanged ones.
            for (int x = 0; x < data.Width; x++)
            {
                for (int y = 0; y < data.Height; y++)
                {
                    data.Set(x, y, newData.Get(x, y));
                }
            }
        }
    }
}
