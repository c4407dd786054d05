/*
 * Replaces each masked pixel in place with the rounded mean of its unmasked neighbours, using four
 * neighbours or, with useDiagonal, eight. Neighbours are always read from the unchanged input, and
 * results go to a clone that is then copied back, so one filled pixel never feeds another in the
 * same pass. A masked pixel with no unmasked neighbour, and every unmasked pixel, keeps its value.
 */
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Tools
{
	public class NeighborSmoother
	{
		public NeighborSmoother()
		{
		}

		public void Smooth(FrameMask mask, bool useDiagonal, IDataFrame frame)
		{
			// The mask is queried at every frame coordinate, so it must cover the frame's width
			// and height.
			IDataFrame resultFrame = frame.Clone();

			for (int x = 0; x < frame.Width; x++)
			{
				for (int y = 0; y < frame.Height; y++)
				{
					if (!mask.Get(x, y))
					{
						resultFrame.Set(x, y, frame.Get(x, y));
						continue;
					}

					int sum = 0;
					int count = 0;

					// Only neighbours that are inside the frame and unmasked are counted, so
					// values that are being replaced never contribute.
					if (x - 1 >= 0 && !mask.Get(x - 1, y))
					{
						sum += frame.Get(x - 1, y);
						count++;
					}

					if (y + 1 < frame.Height && !mask.Get(x, y + 1))
					{
						sum += frame.Get(x, y + 1);
						count++;
					}

					if (x + 1 < frame.Width && !mask.Get(x + 1, y))
					{
						sum += frame.Get(x + 1, y);
						count++;
					}

					if (y - 1 >= 0 && !mask.Get(x, y - 1))
					{
						sum += frame.Get(x, y - 1);
						count++;
					}

					if (useDiagonal)
					{
						if (x - 1 >= 0 && y - 1 >= 0 && !mask.Get(x - 1, y - 1))
						{
							sum += frame.Get(x - 1, y - 1);
							count++;
						}

						if (x - 1 >= 0 && y + 1 < frame.Height && !mask.Get(x - 1, y + 1))
						{
							sum += frame.Get(x - 1, y + 1);
							count++;
						}

						if (x + 1 < frame.Width && y - 1 >= 0 && !mask.Get(x + 1, y - 1))
						{
							sum += frame.Get(x + 1, y - 1);
							count++;
						}

						if (x + 1 < frame.Width && y + 1 < frame.Height && !mask.Get(x + 1, y + 1))
						{
							sum += frame.Get(x + 1, y + 1);
							count++;
						}
					}

					// Adding 0.5 before the cast rounds halves up; e.g. neighbours 3 and 4 give
					// 3.5 + 0.5 = 4.
					resultFrame.Set(x, y, count > 0 ? (ushort) (sum / (double) count + 0.5) : frame.Get(x, y));
				}
			}

			// copy arrays
			for (int x = 0; x < frame.Width; x++)
			{
				// Copies back through Set, so the caller's frame object receives the result
				// instead of being replaced.
				for (int y = 0; y < frame.Height; y++)
				{
					frame.Set(x, y, resultFrame.Get(x, y));
				}
			}
		}
	}
}
