/*
 * Combines same-sized frames pixel by pixel into a new frame. Each merge takes an empty result
 * from GetResultFrame, which copies the first frame's size, units, scale and timestamp, and then
 * fills it from every input array. The masked variants fill only the pixels where the mask is set
 * and leave the others at the new frame's initial values. Input arrays are read and never written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Extensions;

namespace BrisaVo.Core.Tools
{
	public class FrameMath
	{
		public FrameMath()
		{
		}

		public IDataFrame MergeFramesByMaxValue(IEnumerable<IDataFrame> frames)
		{
			IDataFrame first = GetResultFrame(frames);

			ushort[] firstArray = first.GetArray();
			var other = frames.Select(s => s.GetArray()).ToArray();

			for (int i = 0; i < firstArray.Length; i++)
			{
				// Takes the maximum over all input frames at index i, so every frame needs at
				// least as many pixels as the first.
				firstArray[i] = other.Max(s => s[i]);
			}

			return first;
		}

		public IDataFrame MergeFramesByMaxValue(IEnumerable<IDataFrame> frames, FrameMask mask)
		{
			IDataFrame first = GetResultFrame(frames);

			ushort[] firstArray = first.GetArray();
			bool[] maskArray = mask.GetArray();
			var other = frames.Select(s => s.GetArray()).ToArray();

			for (int i = 0; i < maskArray.Length; i++)
			{
				if (maskArray[i])
				{
					firstArray[i] = other.Max(s => s[i]);
				}
			}

			return first;
		}

		public IDataFrame MergeFramesByAverageValue(IList<IDataFrame> frames, FrameMask mask)
		{
			IDataFrame first = GetResultFrame(frames);

			ushort[] firstArray = first.GetArray();
			bool[] maskArray = mask.GetArray();
			var other = frames.Select(s => s.GetArray()).ToArray();

			for (int i = 0; i < maskArray.Length; i++)
			{
				if (maskArray[i])
				{
					// Pixels whose sum is zero are skipped and keep the result's initial value;
					// otherwise the mean over frames.Count is converted with ToUShort, e.g. 3, 4
					// and 6 give 13/3.
					double sum = other.Sum(a => a[i]);
					if (sum > 0)
					{
						firstArray[i] = (sum / frames.Count).ToUShort();
					}
				}
			}

			return first;
		}

		private IDataFrame GetResultFrame(IEnumerable<IDataFrame> frames)
		{
			// frames must be non-empty, because First throws on an empty sequence.
			IDataFrame first = frames.First();
			IDataFrame result = new Frame(first.Size) {Units = first.Units, Scale = first.Scale, TimeStamp = first.TimeStamp};
			return result;
		}
	}
}
