using System;
using Microsoft.Extensions.Logging;

/// <summary>
/// LogEntryView: Implements interface ITimestamped, extending it by Property members
/// with some formatted representation or calculated values of original internal values
/// </summary>
public class LogEntryView : ITimestamped
{
	//member holding reference to the wrapped log entry
	private ITimestamped logingEvent;
	public LogEntryView(ITimestamped logEventd)
	{
		logingEvent = logEventd;
	}

	public DateTime Timestamp
	{
		get
		{
			return logingEvent.Timestamp;
		}
	}

	public LogLevel Level
	{
		get
		{
			return logingEvent.Level;
		}
	}

	public int EventId
	{
		get
		{
			return logingEvent.EventId;
		}
	}
	public string Message
	{
		get
		{
			return logingEvent.Message;
		}
	}

	/// <summary>
	/// Timestamp formatted for Application log display
	/// </summary>
	public string DisplayTime
	{
		get
		{
			// Uses the current culture's short date and time patterns, so the text changes with
			// locale.
			return this.Timestamp.ToShortDateString() + " " + this.Timestamp.ToShortTimeString();
		}
	}
	/// <summary>
	/// Level formatted for Application log display
	/// </summary>
	public string LevelText
	{
		get
		{
			return LogEntryCollection.LevelName(this.Level);
		}

	}

	/// <summary>
	/// One millisecond is added before formatting, so this value is based on Timestamp plus 1 ms
	/// rather than Timestamp itself.
	/// </summary>
	public string ShortTimestamp
	{
		get
		{
			return DateFormatter.Format(this.Timestamp.AddMilliseconds(1d));
		}
	}
}
