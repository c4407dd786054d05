/*
 * Marks the footprint on a named overlay mask for one frame of a formula sequence. Change first
 * fetches or creates the footprint mask and clears it. Only if the steady-frames finder accepts
 * the frame at index does it ask the footprint finder for rectangles and set their pixels. When
 * either check fails, the mask stays cleared, so an earlier footprint does not survive.
 */
using System.Drawing;
using BrisaVo.Core.Calibration;
using BrisaVo.Core.Formula;
using BrisaVo.SDK.Models;
using BrisaVo.Core.Masks;

namespace BrisaVo.Core.Tools.FootPrints
{
	internal class FootPrintMaskChanger
	{
		private readonly IFootPrintFinder _footPrintFinder;
		private readonly ISteadyFramesFinder _steadyFramesFinder;
		/// <summary>
		/// Guards creation of the footprint mask so that two concurrent callers cannot both add one
		/// to the same collection.
		/// </summary>
		private readonly object _locker = new object();

		public FootPrintMaskChanger(IFootPrintFinder finder, ISteadyFramesFinder steadyFramesFinder)
		{
			_footPrintFinder = finder;
			_steadyFramesFinder = steadyFramesFinder;
		}

		private static readonly string FootPrintMaskName = DrawnMask.FEET_PRINT;

		public void Change(DrawnMaskCollection masks, IDataFrame frame, IFormulaPack formula, int index)
		{
			DrawnMask mask = GetFootPrintMaskOrCreateOne(masks);

			// ищем фрейм с опорой
			bool hasFootPrint = _steadyFramesFinder.Find(formula, index, StructuredLoggerStub.Create());
			if (!hasFootPrint)
			{
				return;
			}

			FootPrintLocation footPrint = _footPrintFinder.Find(frame, formula.Get(index));
			if (footPrint.IsEmpty)
			{
				return;
			}

			// Rectangles are written into the array returned by GetArray in row-major order, so
			// they must lie inside the mask size; e.g. area (2,3,1,1) on an 8-wide mask sets index
			// 3*8+2 = 26.
			bool[] array = mask.GetArray();

			Size size = mask.Size;
			foreach (Rectangle area in footPrint.Areas)
			{
				for (int x = 0; x < area.Width; x++)
				{
					for (int y = 0; y < area.Height; y++)
					{
						int pos = (area.Y + y) * size.Width + area.X + x;
						array[pos] = true;
					}
				}
			}
		}

		private DrawnMask GetFootPrintMaskOrCreateOne(DrawnMaskCollection masks)
		{
			// The unlocked lookup skips the lock once the mask exists, and the second lookup
			// inside the lock stops a duplicate if another thread created it meanwhile. A new mask
			// copies the size of masks[0], so the collection must not be empty.
			DrawnMask mask = masks.GetByName(FootPrintMaskName);
			if (mask == null)
			{
				lock (_locker)
				{
					mask = masks.GetByName(FootPrintMaskName);
					if (mask == null)
					{
						mask = new DrawnMask(masks[0].Size, Color.DarkOrange, FootPrintMaskName) {Active = true};
						masks.Add(mask);
					}
				}
			}

			mask.Clean();
			return mask;
		}
	}
}
