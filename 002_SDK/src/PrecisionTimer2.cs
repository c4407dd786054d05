using System.Runtime.InteropServices;
using BrisaVo.SDK.Devices;

internal sealed class PrecisionTimer2 : AcquisitionTimer
{
	private uint startTime;

	/// <summary>
	/// Retrieves the number of milliseconds that have elapsed since the system was started. 
	/// The count can wrap around to 0 if the system is
	/// run continuously for 49.7 days.
	/// </summary>
	[DllImport("winmm.dll")]
	public static extern uint timeGetTime();

	/// <summary>
	/// Sets the minimum resolution for system timer interrupts. 
	/// </summary>
	[DllImport("winmm.dll")]
	private static extern uint timeBeginPeriod(uint period);

	/// <summary>
	/// Cancels a minimum resolution for system timer interrupts
	/// that was set with timeBeginPeriod.
	/// </summary>
	[DllImport("winmm.dll")]
	private static extern uint timeEndPeriod(uint period);

	public PrecisionTimer2()
	{
		// Asks Windows for 1 ms timer resolution for as long as the process runs; timeEndPeriod is
		// never called.
		timeBeginPeriod(1);
	}

	public void Reset()
	{
	}

	public void Start()
	{
		startTime = timeGetTime();
	}

	public void Stop()
	{
	}

	public long ElapsedMilliseconds
	{
		get
		{
			var now = timeGetTime();
			// Unsigned subtraction keeps the result correct across one wraparound of the 32-bit
			// millisecond counter.
			return now - startTime;
		}
	}
}
