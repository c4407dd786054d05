using System;
using System.Collections.Generic;
using BrisaVo.Core.Models;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Sessions
{
    /// <summary>
    /// Session data read, copied and cut by frame ranges.
    /// </summary>
    public static class SessionDataRangeExtension
    {
        /// <summary>
        /// Frames From to To of the range; frames past the end are left out.
        /// </summary>
        public static IList<IDataFrame> GetFrames(this ISessionData data, Range range)
        {
            var frames = new List<IDataFrame>();
            var to = Math.Min(range.To, data.FramesCount - 1);
            for (int i = Math.Max(0, range.From); i <= to; i++)
            {
                frames.Add(data.GetFrame(i));
            }
            return frames;
        }

        /// <summary>
        /// New plain session data with copies of the frames in the range and the same device,
        /// masks, name and comments.
        /// </summary>
        public static ISessionData Copy(this ISessionData data, Range range)
        {
            var copy = new SessionData(data.Device, data.SdkVersion, data.Selections)
            {
                Name = data.Name,
                Comments = data.Comments
            };
            foreach (var frame in data.GetFrames(range))
            {
                copy.AddFrame(frame.Clone());
            }
            return copy;
        }

        public static void RemoveRange(this ISessionData data, Range range)
        {
            data.RemoveRange(range.From, range.Count);
        }
    }
}
