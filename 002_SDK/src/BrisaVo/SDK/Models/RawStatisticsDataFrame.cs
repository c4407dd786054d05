/*
 * Adds a series of raw frames of one size into per-pixel integer sums and turns them into a mean
 * frame. Callers pass frames to addFrame, which accepts only frames that match the size, the RAW
 * units and the 1.0 scale fixed at construction. They then call compute, which divides the sums by
 * the sample count. The result is a Frame stamped with the construction ticks and the gain and
 * delay of the last accepted frame.
 */
using System;
using System.Drawing;

namespace BrisaVo.SDK.Models
{
    internal class RawStatisticsDataFrame
    {
        private readonly int height;
        private readonly int width;
        private readonly BrisaVoDataUnits dataType;
        private readonly double scale;
        private readonly int[] sums;
        /// <summary>
        /// Count of accepted frames; nothing resets it, so one instance holds one series.
        /// </summary>
        private int samples;

        private readonly long ticks;
        private int gain;
        private int delay;

        public RawStatisticsDataFrame(Size size, long ticks)
        {
            scale = 1.0;
            samples = 0;
            height = size.Height;
            width = size.Width;
            sums = new int[height*width];
            dataType = BrisaVoDataUnits.RAW;
            this.ticks = ticks;
        }

        /// <summary>
        /// Досумировать.
        /// </summary>
        public int addFrame(IDataFrame frame)
        {
            // Returns -1 and leaves the sums untouched on any mismatch, and 0 after adding the
            // frame.
            int result;

            // Если первый кадр, то копируем значения, если нет - то суммируем
            if (frame.Height != height || frame.Width != width ||
                frame.Units != dataType || frame.Scale != scale)
            {
                result = -1;
            }
            else
            {
                gain = frame.Gain;
                delay = frame.Delay;

                var length = height*width;
                var buffer = frame.ToArray();

                // The first sample overwrites the array, so the sums start from the frame itself;
                // later samples add to them.
                if (samples == 0)
                {
                    for (var i = 0; i < length; ++i)
                        sums[i] = buffer[i];
                }
                else
                {
                    for (var i = 0; i < length; ++i)
                        sums[i] += buffer[i];
                }

                ++samples;
                result = 0;
            }
            return result;
        }

        public int SampleCount 
        {
            get{return samples;}
        }

        /// <summary>
        /// Подсчитать МО и вернуть изображение.
        /// </summary>
        public IDataFrame compute()
        {
            int i;
            int smod2 = 0;

            IDataFrame frame;
            // Gives null when no frame has been added yet.
            if (samples <= 0)
            {
                frame = null;
            }
            else
            {
                var length = sums.Length;
                var imageAry = new ushort[length];
                switch (samples)
                {
                    case 1:
                        // Просто копирование
                        for (i = 0; i < length; i++)
                        {
                            imageAry[i] = (ushort)sums[i];
                        }
                        break;
                    case 2:
                        // Устраняем дроблення

                        for (i = 0; i < length; ++i)
                        {
                            // With two samples, an odd sum has a mean ending in .5, and rounding
                            // alternates down and up across odd pixels: sums 3, 5, 7 give 1, 3, 3,
                            // so the halves are not all lost in one direction.
                            bool evenValue = (sums[i] & 1) == 0;

                            if (evenValue)
                            {
                                imageAry[i] = (ushort) (sums[i] >> 1);
                                continue;
                            }

                            if (smod2 == 1)
                            {
                                imageAry[i] = (ushort) ((sums[i] >> 1) + 1);
                                smod2 = 0;
                            }
                            else
                            {
                                imageAry[i] = (ushort) (sums[i] >> 1);
                                smod2 = 1;
                            }
                        }
                        break;

                    default:
                        {
                            // Не делим на 0.
                            for (i = 0; i < length; i++)
                            {
                                // Integer division truncates, e.g. a sum of 10 over 3 samples
                                // gives 3.
                                imageAry[i] = (ushort) (sums[i]/samples);
                            }
                            break;
                        }
                }

                // The timestamp comes from the ticks given at construction, not from any added
                // frame.
                var f = new Frame(width, height, imageAry, 
                    new DateTime(ticks),
                    gain,
                    delay) {Scale = scale};
                frame = f;
            }
            return frame;
        }
    }
}
