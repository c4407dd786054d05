/*
 * Locates footprint rectangles in a frame by thresholding its projections. Find sums each column
 * into a profile and cuts it at NoiseLevel times the profile maximum to get column bands. For each
 * band, GetRows sums the rows across those columns, and the same cut splits that profile into row
 * bands. Each row band paired with its column band becomes a rectangle. GetExtremums yields the
 * crossing indices, PeakFinderByDerivative turns them into ranges, and GetRange widens each range.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BrisaVo.Core.Formula.Data;
using BrisaVo.Core.Models;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Extensions;

namespace BrisaVo.Core.Tools.FootPrints
{
	public class NoiseLevelFootPrintFinder : IFootPrintFinder
	{
		private readonly double _noiseLevel;

		public NoiseLevelFootPrintFinder(NoiseLevelFootPrintFinderConfig config)
		{
			_noiseLevel = config.NoiseLevel;
		}

		public FootPrintLocation Find(IDataFrame frame, IFormulaFrame formula)
		{
			double[] columns = GetColumns(frame);
			IList<Range> verticalPeaks = PeakFinderByDerivative(columns);
			if (verticalPeaks.IsEmpty())
			{
				return FootPrintLocation.Empty();
			}

			// если один треугольник
			if (verticalPeaks.Count == 2)
			{
				// With exactly two column bands, each is scanned for row bands on its own and the
				// rectangles are pooled; otherwise the bands are joined into one range and scanned
				// once.
				var footPrints = GetFootPrints(frame, verticalPeaks[0]);
				footPrints.AddRange(GetFootPrints(frame, verticalPeaks[1]));
				return FootPrintLocation.Create(footPrints);
			}

			// два треугольника
			return FootPrintLocation.Create(GetFootPrints(frame, Range.Join(verticalPeaks)));
		}

		private IList<Rectangle> GetFootPrints(IDataFrame frame, Range portion)
		{
			double[] rows = GetRows(frame, portion);
			IList<Range> horizontalPeaks = PeakFinderByDerivative(rows);
			if (horizontalPeaks.IsEmpty())
			{
				return new List<Rectangle>();
			}

			return GetFootPrints(portion, horizontalPeaks);
		}

		private IList<Rectangle> GetFootPrints(Range portion, IList<Range> mayBePeaks)
		{
			var result = new List<Rectangle>();
			foreach (Range mayBePeak in mayBePeaks)
			{
				// The column band supplies X and width, and the row band supplies Y and height.
				result.Add(new Rectangle(portion.From, mayBePeak.From, portion.Count, mayBePeak.Count));
			}

			return result;
		}

		private  List<int> GetExtremums(double[] values)
		{
			// Alternates between looking for the first value above the cut (a rise) and the first
			// value at or below it (a fall), recording each index; the last value is handled after
			// the loop. Example with cut 2 and values [0,5,6,0,0,7,0]: the loop records 1, 3, 5; a
			// peak is still open and the last value is not above 2, so length-2 = 5 is added,
			// giving [1,3,5,5].
			double max = values.Max(i => i);

			double min = max * _noiseLevel;

			var result = new List<int>();

			bool isAscending = true;
			for (int i = 0; i < values.Length - 1; i++)
			{
				if ((values[i] > min) == isAscending)
				{
					result.Add(i);
					isAscending = !isAscending;
				}
			}

			// добиваем последний пик
			if (!isAscending)
			{
				// если после него цифры выше чем минимум
				if (values[values.Length - 1] > min)
				{
					result.Add(values.Length - 1);
				}
				else
				{
					// а иначе мы добавляем предыдущий несомненый
					result.Add(values.Length - 2);
				}
			}

			return result;
		}

		private IList<Range> PeakFinderByDerivative(double[] values)
		{
			var extremums = GetExtremums(values);

			var result = new List<Range>();

			// Exactly four crossings give two separate ranges; any other non-zero count collapses
			// to one range from the first to the last crossing. With [1,3,5,5] and length 7 this
			// yields 0..4 and 4..6 after GetRange.
			if (extremums.Count == 4)
			{
				result.Add(GetRange(extremums[0], extremums[1], values.Length));
				result.Add(GetRange(extremums[2], extremums[3], values.Length));
			}
			else if (extremums.Count > 0)
			{
				result.Add(GetRange(extremums[0], extremums.Last(), values.Length));
			}

			return result;
		}

		private Range GetRange(int from, int to, int length)
		{
			// Each range is widened by one sample on both sides and clamped to 0 and length-1;
			// e.g. (5,5) with length 7 becomes (4,6).
			from = Math.Max(from - 1, 0);
			to = Math.Min(to + 1, length - 1);
			var range = new Range(from, to);
			return range;
		}

		private double[] GetColumns(IDataFrame frame)
		{
			ushort[] array = frame.GetArray();
			var columns = new double[frame.Size.Width];
			for (int x = 0; x < frame.Size.Width; x++)
			{
				int summ = 0;
				for (int y = 0; y < frame.Size.Height; y++)
				{
					summ += array[y * frame.Size.Width + x];
				}

				// Each entry is the raw column sum over all rows divided by the frame's Scale.
				columns[x] = summ / (double) frame.Scale;
			}

			return columns;
		}

		private double[] GetRows(IDataFrame frame, Range range)
		{
			ushort[] array = frame.GetArray();
			var rows = new double[frame.Size.Height];
			// Here x walks rows and y walks the band's columns, with both ends of the band
			// inclusive.
			for (int x = 0; x < frame.Size.Height; x++)
			{
				int summ = 0;
				for (int y = range.From; y <= range.To; y++)
				{
					summ += array[x * frame.Size.Width + y];
				}

				rows[x] = summ / (double) frame.Scale;
			}

			return rows;
		}
	}
}
