/*
 * Picks the data set to show for a session: calibrated first, falling back to raw, unless
 * ShowCalibrated is false.
 */
using BrisaVo.Core.Sessions;

namespace BrisaVo.Core.Extensions
{
	public static class SessionExtension
	{
		public static ISessionData GetVisibleData(this ISession session)
		{
			if (session == null)
			{
				return null;
			}
			var dataRaw = session.DataRaw;
			var dataCalibrated = session.Data;
			var device = session.Device;
			// A missing device, pack or setting counts as ShowCalibrated true.
			var show = !(device?.SettingsPack?.PlayerSettings?.ShowCalibrated ?? true);
			var visibleData = !show
				? dataCalibrated ?? dataRaw
				: dataRaw ?? dataCalibrated;
			return visibleData;
		}
	}
}
