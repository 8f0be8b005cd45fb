/*
 * Wraps a sequence of timestamped log entries as display views and turns log levels into readable
 * names.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;

public class LogEntryCollection
{
	private IEnumerable<ITimestamped> entries;

	public LogEntryCollection(IEnumerable<ITimestamped> entries)
	{
		this.entries = entries;
	}

	public IEnumerable<LogEntryView> LogEntries
	{
		get
		{
			// The result is deferred, so each enumeration runs Select again and builds fresh
			// LogEntryView wrappers over the current source.
			return entries.Select(entry => new LogEntryView(entry));
		}
	}

	public static string LevelName(LogLevel level)
	{
		switch (level)
		{
			case LogLevel.Information:
				return ResourceStrings.GetString(5386);
			case LogLevel.Warning:
				return ResourceStrings.GetString(5624);
			case LogLevel.Error:
				return ResourceStrings.GetString(5588);
			case LogLevel.Critical:
				return ResourceStrings.GetString(605);
			default:
				// Unlisted levels get a prefix plus the numeric value, e.g. LogLevel.Debug gives
				// the prefix followed by 1.
				return $"{ResourceStrings.GetString(588)}{(int)level}";
		}
	}
}
