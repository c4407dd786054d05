/*
 * Builds a frame that holds, for each pixel, the highest value found across a run of session
 * frames.
 */
using BrisaVo.SDK.Models;
using BrisaVo.Core.Sessions;

namespace BrisaVo.Core.Models
{
    public class FrameOfMaxBuilder
    {
        public IDataFrame Build(ISessionData session, int start, int end)
        {
            // The result starts from a Clone of frame start. End is exclusive, so when end is at
            // or below start the result is just that clone.
            var result = session.GetFrame(start).Clone();
            for (int index = start; index < end; index++)
            {
                var frame = session.GetFrame(index);
                for (int y = 0; y < frame.Height; y++)
                {
                    for (int x = 0; x < frame.Width; x++)
                    {
                        // Each pixel keeps the larger value, so after the loop it holds the
                        // maximum over frames start to end-1.
                        if (frame.Get(x, y) > result.Get(x, y))
                        {
                            result.Set(x, y, frame.Get(x, y));
                        }
                    }
                }
            }
            return result;
        }
    }
}
