/*
 * Mutable holder for an operation's outcome: a message, an error and a completion flag, each set
 * and read independently. Nothing links them, so a completed result can still carry an error.
 * Until set, message and error are null and isCompleted is false.
 */
using System;
using System.Diagnostics;
using BrisaVo.SDK.Calibration.DebugInfoProviders;
using BrisaVo.SDK.Devices;

internal sealed class OperationResult
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string message;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Exception error;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isCompleted;

    public OperationResult()
    {
    }

    public string GetMessage()
    {
        return this.message;
    }

    public void SetMessage(string a)
    {
        this.message = a;
    }

    public Exception GetError()
    {
        return this.error;
    }

    public void SetError(Exception a)
    {
        this.error = a;
    }

    public bool GetIsCompleted()
    {
        return this.isCompleted;
    }

    public void SetIsCompleted(bool a)
    {
        this.isCompleted = a;
    }
}
