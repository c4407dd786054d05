/*
 * Writes a session's frames as text: a date and time line, a header line, a blank line, then one
 * indexed line per frame.
 */
namespace BrisaVo.Core.Serialization
{
	using BrisaVo.SDK.Exceptions;
	using BrisaVo.SDK.Extensions;
	using BrisaVo.SDK.Models;
	using BrisaVo.SDK.Serialization;
	using System.Collections;
	using System.Collections.Generic;

	partial class SessionCsvSerializer
	{
		private IEnumerable<string> SerializeFrames(IDataSession session, IList<string> columns)
		{
			// An empty session yields no lines, not even a header.
			if (session.FramesCount == 0)
			{
				yield break;
			}
			var first = session.GetFrame(0);
			string date = first.TimeStamp.ToString(STrings.r59);
			string time = first.TimeStamp.ToString(this.brx(R.Constants.dcy));
			yield return string.Format(this.brx(R.Constants.dcz), date, time);
			yield return this.lineFormatter.Combine(new object[] { this.brx(R.Constants.dda), this.brx(R.Constants.ddb), this.frameSerializer.GetHeader(first, columns) });
			yield return string.Empty;
			int num2 = 0;
			while (num2 < session.FramesCount)
			{
				var frame2 = session.GetFrame(num2);
				// Ticks are 100 ns, so dividing by 10,000,000 and multiplying by 1000 gives
				// milliseconds since the first frame; 1.5 s is 15,000,000 ticks, giving 1500.
				string text = string.Format(this.brx(R.Constants.ddc), (frame2.TimeStamp - first.TimeStamp).Ticks / 10000000.0 * 1000.0);
				yield return string.Format(this.brx(R.Constants.ddd), num2, text, this.frameSerializer.Serialize(frame2, columns, false));
				num2++;
			}
		}
	}
}
