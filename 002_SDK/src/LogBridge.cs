/*
 * Static relay that forwards warning and error calls to one shared ISdkLogger. Until SetLogger
 * supplies a logger, or after it is set to null, every call does nothing.
 */
using System;
using BrisaVo.SDK.Tools;

internal static class LogBridge
{
	private static ISdkLogger logger;

	/// <summary> Sets the specified Logger. </summary>
	public static void SetLogger(ISdkLogger sdkLogger)
	{
		logger = sdkLogger;
	}

	public static void LogWarning(string message)
	{
		logger?.Warning(null, message);
	}

	public static void LogWarningWithException(Exception exception, string message)
	{
		logger?.Warning(exception, message);
	}

    public static void LogErrorWithException(Exception exception, string message)
    {
	    logger?.Error(exception, message);
    }
	public static void LogErrorMessage(string message)
    {
	    logger?.Error(null, message);
    }
	public static void LogErrorException(Exception exception)
	{
		// Exception-only errors are sent with an empty message, while message-only calls pass a
		// null exception.
		logger?.Error(exception, string.Empty);
	}
}
