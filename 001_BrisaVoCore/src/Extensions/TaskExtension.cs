/*
 * Waits for a task to finish in 200 ms steps and disposes it if it finishes in time.
 */
using System.Threading.Tasks;

namespace BrisaVo.Core.Extensions
{
	public static class TaskExtension
	{
		public static void Kill(this Task task)
		{
			if (task == null)
			{
				return;
			}
			var waitingTime = 0;
			while (!task.IsCompleted && !task.IsCanceled && !task.IsFaulted)
			{
				task.Wait(200);
				waitingTime += 200;
				// After 11 waits, about 2.2 s, the method returns and leaves the task undisposed.
				if (waitingTime > 2000)
				{
					return;
				}
			}
			task.Dispose();
		}
	}
}
