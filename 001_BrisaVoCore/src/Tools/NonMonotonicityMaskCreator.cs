/*
 * Builds a mask of pixels whose scaled value drops as Psi rises between consecutive calibration
 * frames. A pixel is tested only if it is non-zero in the first frame; otherwise its loop breaks
 * at once. Each adjacent pair is compared after dividing by Scale, and the first violation marks
 * the pixel. The finished mask is copied over an existing non-monotonicity selection or, if there
 * is none, added as a new one.
 */
using System.Drawing;
using BrisaVo.Core.Masks;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.SDK;
using BrisaVo.SDK.Calibration;

namespace BrisaVo.Core.Tools
{
	internal class NonMonotonicityMaskCreator : INonMonotonicityMaskCreator
	{
		public NonMonotonicityMaskCreator()
		{
		}

		public void Create(ISessionPlayer player)
		{
			// Only sessions whose raw data is CalibrationSessionData are handled; any other
			// session is left untouched.
			var data = player.GetSession().DataRaw as CalibrationSessionData;
			if (data == null)
			{
				return;
			}

			var mask = new DrawnMask(data.FrameSize, Color.Crimson, DrawnMask.NON_MONOTONICITY);
			var seenNonZero = new bool[data.FrameSize.Capacity()];

			for (int x = 0; x < data.FrameSize.Width; x++)
			{
				for (int y = 0; y < data.FrameSize.Height; y++)
				{
					// The loop stops at FramesCount-1 so that i+1 stays valid; with a single frame
					// no pair exists and nothing is marked.
					for (int i = 0; i < data.FramesCount - 1; i++)
					{
						if (data.GetFrame(i).Get(x, y) > 0)
						{
							seenNonZero[y * data.FrameSize.Width + x] = true;
						}

						if (!seenNonZero[y * data.FrameSize.Width + x])
						{
							break;
						}

						var frame = (CalibrationFrame) data.GetFrame(i);
						var nextFrame = (CalibrationFrame) data.GetFrame(i + 1);
						// Ordering each pair by Psi makes the check independent of frame order;
						// e.g. Psi 2 reading 5 against Psi 3 reading 4 at equal Scale is marked.
						CalibrationFrame left = frame.Psi < nextFrame.Psi ? frame : nextFrame;
						CalibrationFrame right = frame.Psi < nextFrame.Psi ? nextFrame : frame;

						if (left.Get(x, y) / (double) left.Scale > right.Get(x, y) / (double) right.Scale)
						{
							mask.Set(x, y, true);
							break;
						}
					}
				}
			}

			mask.Active = true;
			foreach (DrawnMask selection in data.Selections)
			{
				if (selection.Name.Equals(DrawnMask.NON_MONOTONICITY))
				{
					DrawnMask.Copy(mask, selection);
					return;
				}
			}

			data.Selections.Add(mask);
		}
	}
}
