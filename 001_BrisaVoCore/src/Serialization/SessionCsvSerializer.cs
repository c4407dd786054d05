using System.Collections;
using System.Collections.Generic;
using BrisaVo.Core.Sessions;
using BrisaVo.Core.Tools.FootPrints;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Serialization
{
    public partial class SessionCsvSerializer
    {
        /// <summary>
        /// Yields the export lines lazily: date line, header, an empty line, then one line per
        /// frame.
        /// </summary>
        private IEnumerable<string> Iterate(ISession session, ReplaySettings settings)
        {
            // An empty session produces no lines at all, not even a header.
            if(session.FramesCount == 0)
            {
                yield break;
            }
            // All times are measured from the first frame's time stamp.
            var firstDataFrame = session.GetFrame(0);
            var date = firstDataFrame.TimeStamp.ToString("dd.MM.yyyy");
            var time = firstDataFrame.TimeStamp.ToString("HH:mm:ss");
            yield return "Дата:\t" + date + "\t\tВремя:\t" + time;
            yield return _lineBuilder.Combine(new object[] { "Кадр", "Время аквизиции (мсек)", _frameFormatter.GetHeader(firstDataFrame, settings) });
            yield return string.Empty;
            for (int index = 0; index < session.FramesCount; index++)
            {
                var dataFrame = session.GetFrame(index);
                // Ticks are 100 ns, so dividing by 10^7 gives seconds; times 1000 gives
                // milliseconds, e.g. 15,000,000 ticks gives 1500.
                var timeLag = ((dataFrame.TimeStamp - firstDataFrame.TimeStamp).Ticks / 10000000d)*1000d;
                var timeLagText = string.Format("{0:F2}", timeLag);
                // The formatter output follows the time with no separator here, so it must supply
                // its own leading tab.
                yield return string.Format("{0}\t{1}{2}", index, timeLagText, _frameFormatter.Serialize(dataFrame, settings, false));
            }
        }
    }
}
