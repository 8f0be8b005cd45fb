/*
 * Holds one log record's time, severity, numeric event ID and message as plain settable
 * properties, and exposes Timestamp through ITimestamped.
 */
using System;
using Microsoft.Extensions.Logging;

public class MutableLogEntry : ITimestamped
{
    public MutableLogEntry() { }
    public DateTime Timestamp
    {
        get;
        set;
    }
    public LogLevel Level
    {
        get;
        set;
    }
    public int  EventId
    {
        get;
        set;
    }
    public string Message
    {
        get;
        set;
    }
}
