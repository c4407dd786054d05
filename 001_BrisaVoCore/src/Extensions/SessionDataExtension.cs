/*
 * Derives session times from frame timestamps, always measured from frame 0's timestamp as the
 * start.
 */
using System;
using BrisaVo.Core.Sessions;

namespace BrisaVo.Core.Extensions
{
	public static class SessionDataExtension
	{
		/// <summary>
		/// If frame 0 is stamped 12.0 s and the given frame 14.5 s, the result is 2.5 s.
		/// </summary>
		public static TimeSpan GetTimeFromStart(this ISessionData session, int frameNumber)
		{
			var firstFrameInfo = session.GetFrameInfo(0);
			var currentFrameInfo = session.GetFrameInfo(frameNumber);
			return currentFrameInfo.TimeStamp.Subtract(firstFrameInfo.TimeStamp);
		}

		/// <summary>
		/// The frame's own timestamp is used, so it need not be looked up in the session.
		/// </summary>
		public static TimeSpan GetTimeFromStart(this ISessionData session, SDK.Models.IDataFrame frame)
		{
			var firstFrameInfo = session.GetFrameInfo(0);
			return frame.TimeStamp.Subtract(firstFrameInfo.TimeStamp);
		}

		public static DateTime GetStartTime(this ISessionData session)
		{
			var frame = session.GetFrameInfo(0).TimeStamp;
			return frame;
		}

		public static DateTime GetEndTime(this ISessionData session)
		{
			var frame = session.GetFrameInfo(session.FramesCount - 1).TimeStamp;
			return frame;
		}

		public static TimeSpan GetDurationTime(this ISessionData session)
		{
			var durationTime = session.GetTimeFromStart(session.FramesCount - 1);
			return durationTime;
		}
	}
}
