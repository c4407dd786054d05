/*
 * Compresses frame values by replacing each run of zeros with a 0 marker and the run length. It
 * rebuilds a Frame by expanding the runs into an array sized from the frame size, while the
 * metadata travels in the ZippedFrame.
 */
using System.Collections.Generic;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Zips
{
    internal class FrameZipper
    {
        public FrameZipper()
        {
        }

        public ZippedFrame Zip(IDataFrame frame)
        {
            var list = Zip(frame.ToArray());
            var result = new ZippedFrame(frame, list)
                             {
                                 ZipVersion = "1.0"
                             };

            return result;
        }

        public IDataFrame UnZip(ZippedFrame zipped)
        {
            var values = Unzip(zipped.Data, zipped.Size);
            var result = new Frame(zipped.Size.Width, zipped.Size.Height, values,
                                   zipped.TimeStamp, zipped.Gain, zipped.Delay)
                             {
                                 Units = zipped.Units,
                                 Scale = zipped.Scale
                             };
            return result;
        }

        private ushort[] Unzip(List<ushort> data, System.Drawing.Size size)
        {
            int index;
bool inZeros;
            var result = new ushort[size.Capacity()];

inZeros = false;
// index points at the last cell written, so it starts one before the array; for 5,0,3,7 the 5
// lands in cell 0, the marker then skips 3 cells, and 7 lands in cell 4.
index = -1;

foreach (var value in data) {
    if (inZeros) {
        index += value;
        inZeros = false;
    } else {
        if (value == 0) {
            inZeros = true;
        } else {
            index++;
            result[index] = value;
        }
    }
}

            return result;
        }

        /// <summary>
        /// For 5,0,0,0,7,0,0 this gives 5,0,3,7; a trailing zero run is never written, and Unzip
        /// leaves those cells at zero anyway.
        /// </summary>
        private List<ushort> Zip(ushort[] values)
        {
            var result = new List<ushort>();
            ushort count = 0;
            foreach (var value in values)
            {
                if (value == 0)
                {
                    count++;
                }
                else
                {
                    if (count > 0)
                    {
                        result.Add(0);
                        result.Add(count);
                        count = 0;
                    }

                    result.Add(value);
                }
            }
            return result;
        }
    }
}
