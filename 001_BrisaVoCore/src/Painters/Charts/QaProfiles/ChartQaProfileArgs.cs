/*
 * Carries the device whose chart QA profile ChartQaProfilePresenter.Start reads and saves.
 */
using BrisaVo.Core.Apps;
using BrisaVo.SDK.Devices;

namespace BrisaVo.Core.Painters.Charts.QaProfiles
{
	internal class ChartQaProfileArgs : IPresenterArgs
	{
		/// <summary>
		/// Устройство
		/// </summary>
		public IEldedexDevice Device { get; set; }
	}
}
