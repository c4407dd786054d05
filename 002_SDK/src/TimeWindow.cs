/*
 * Holds three timestamps; by default Deadline is one second after CreatedAt.
 */
using System;

internal sealed class TimeWindow
{
    public DateTime CreatedAt = DateTime.MinValue;
    public DateTime Deadline = DateTime.MinValue.AddSeconds(1);
    public DateTime LastAccess;
}
