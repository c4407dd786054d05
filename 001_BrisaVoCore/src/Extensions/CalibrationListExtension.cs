/*
 * Helpers over a list of calibration frames: they replace the frames of given types with new ones,
 * pick an active mask or perimeter frame as a FrameMask, and select frames by type in timestamp
 * order, optionally as clones. Neither Replace nor the filters change the list passed in.
 */
using System.Collections.Generic;
using System.Linq;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Extensions;

namespace BrisaVo.Core.Extensions
{
	public static class CalibrationListExtension
	{
		public static IList<ICalibrationFrame> Replace(this IList<ICalibrationFrame> allFrames, IList<CalibrationFrameType> excludeTypes, IList<ICalibrationFrame> newFrames)
		{
			// ToList builds a new list, so the caller must keep the returned list; the list passed
			// in keeps its excluded frames.
			allFrames = allFrames.Where(f => !excludeTypes.Contains(f.Type)).ToList();
			return allFrames.AddRange(newFrames);
		}

		public static IList<ICalibrationFrame> Replace(this IList<ICalibrationFrame> allFrames, CalibrationFrameType excludeType, ICalibrationFrame newFrame)
		{
			// Every frame of excludeType is dropped, not just the first, before the single new
			// frame is appended.
			allFrames = allFrames.Where(f => f.Type != excludeType).ToList();
			allFrames.Add(newFrame);
			return allFrames;
		}

		public static FrameMask GetActiveMask(this IList<ICalibrationFrame> allFrames)
		{
			// Only the first matching frame in list order counts, and null is returned when no
			// active mask exists.
			var data = allFrames.FirstOrDefault(an => an.Active && an.Type == CalibrationFrameType.Mask);
			return data == null ? null : new FrameMask(data);
		}

		public static FrameMask GetPerimeter(this IList<ICalibrationFrame> allFrames)
		{
			var data = allFrames.FirstOrDefault(an => an.Active && an.Type == CalibrationFrameType.Perimeter);
			return data == null ? null : new FrameMask(data);
		}

		public static IEnumerable<ICalibrationFrame> Filter(this IList<ICalibrationFrame> allFrames, CalibrationFrameType type)
		{
			// OrderBy is stable, so frames with equal timestamps keep their list order.
			return allFrames.Where(f => f.Type == type).OrderBy(f => f.TimeStamp);
		}

		public static IEnumerable<ICalibrationFrame> Filter(this IList<ICalibrationFrame> allFrames, IList<CalibrationFrameType> types)
		{
			return allFrames.Where(f => types.Contains(f.Type)).OrderBy(f => f.TimeStamp);
		}

		public static IList<ICalibrationFrame> FilterAndClone(this IList<ICalibrationFrame> allFrames, IList<CalibrationFrameType> types)
		{
			// Each result is the object returned by the frame's own Clone, cast back to
			// ICalibrationFrame.
			var frames = Filter(allFrames, types).Select(f => (ICalibrationFrame)f.Clone()).OrderBy(f => f.TimeStamp).ToList();
			return frames;
		}
	}
}
