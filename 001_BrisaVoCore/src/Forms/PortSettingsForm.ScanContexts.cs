using System;
using System.Linq;
using System.Threading;
using BrisaVo.SDK.Tools;

namespace BrisaVo.Core.Forms
{
	public partial class PortSettingsForm
	{
		private sealed partial class SerialScanContext
		{
			/// <summary>
			/// Runs on the scanning thread: probes the serial ports, then closes the progress
			/// dialog. A failed probe leaves foundDevices null, which the form reports as nothing
			/// found.
			/// </summary>
			public void ScanSerialPorts()
			{
				try
				{
					foundDevices = owner.serialPortFinder.Find().ToList();
				}
				catch (Exception e)
				{
					Logger.Error(e);
				}
				finally
				{
					closeProgress = progressForm.Close;
					CloseProgress(progressForm, closeProgress);
				}
			}
		}

		private sealed partial class NetworkScanContext
		{
			/// <summary>
			/// Runs on the scanning thread: adds the network devices found to foundDevices, then
			/// closes the progress dialog.
			/// </summary>
			public void ScanNetwork()
			{
				try
				{
					foundDevices.AddRange(owner.networkPortFinder.Find());
				}
				catch (Exception e)
				{
					Logger.Error(e);
				}
				finally
				{
					closeProgress = progressForm.Close;
					CloseProgress(progressForm, closeProgress);
				}
			}
		}

		/// <summary>
		/// A scan may end before the progress dialog has its window, so the close waits for it.
		/// </summary>
		private static void CloseProgress(ProgressBarForm progressForm, Action closeProgress)
		{
			while (!progressForm.IsHandleCreated)
			{
				Thread.Sleep(10);
			}
			progressForm.Invoke(closeProgress);
		}
	}
}
