/*
 * Runs an action on the UI thread of a control, either blocking or queued.
 */
using System;
using System.Windows.Forms;

namespace BrisaVo.Core.Extensions
{
	public static class ControlExtension
	{
		public static void ExecuteInUi(this Control control, Action action)
		{
			// A null control runs the action on the calling thread, and a disposed control skips
			// it.
			if (control != null && control.InvokeRequired)
			{
				if (!control.IsDisposed)
				{
					control.Invoke(action);
				}
			}
			else
			{
				action();
			}
		}

		public static void ExecuteInUiAsync(this Control control, Action action)
		{
			if (control.InvokeRequired)
			{
				control.BeginInvoke(action);
			}
			else
			{
				action();
			}
		}
	}
}
