/*
 * Matches a log event against an optional level, an optional event id and an optional time window
 * relative to a cutoff. An unset criterion is ignored, but a condition with neither a level nor an
 * id never matches.
 */
using System;

public class LogCondition : ILogCondition
{
	private int? logLevel;
	private int? eventId;
	private int? timeOffset;
	private string timeUnit;

	public int? LogLevel
	{
		get { return logLevel; }
		set { logLevel = value; }
	}

	public int? EventId
	{
		get { return eventId; }
		set { eventId = value; }
	}

	public int? TimeOffset
	{
		get { return timeOffset; }
		set { timeOffset = value; }
	}

	public string TimeUnit
	{
		get { return timeUnit; }
		set { timeUnit = value; }
	}

	/// <summary>
	/// For example, EventId 5 with no LogLevel matches an event with id 5 at any level, as long as
	/// the timestamp passes IsWithinWindow.
	/// </summary>
	public virtual bool Matches(Microsoft.Extensions.Logging.LogLevel eventType, int id, DateTime timestamp, DateTime cutoff)
	{
		if (!EventId.HasValue && !LogLevel.HasValue)
			return false;

		if (EventId.HasValue && EventId.Value != id)
			return false;

		if (LogLevel.HasValue && LogLevel.Value != (int)eventType)
			return false;

		return IsWithinWindow(timestamp, cutoff);
	}

	/// <summary>
	/// The limit is the cutoff truncated to the chosen unit and shifted by TimeOffset units. For
	/// the branch that truncates to the day, a cutoff of 10:30 on the 3rd with offset 1 gives
	/// midnight on the 4th, and only later timestamps pass.
	/// </summary>
	protected bool IsWithinWindow(DateTime timestamp, DateTime cutoff)
	{
		if (!TimeOffset.HasValue)
			return true;

		// DateTime.MinValue, which NotificationLoggerProvider passes for a key that has never run,
		// equals default, so the window is skipped.
		if (cutoff == default(DateTime))
			return true;

		DateTime? limit = null;
		string unit = TimeUnit;

		if (unit == ResourceStrings.GetString(434))
			limit = new DateTime(cutoff.Year, 1, 1).AddYears(TimeOffset.Value);
		else if (unit == ResourceStrings.GetString(427))
			limit = new DateTime(cutoff.Year, cutoff.Month, 1).AddMonths(TimeOffset.Value);
		else if (unit == ResourceStrings.GetString(3840))
			limit = cutoff.Date.AddDays(TimeOffset.Value);
		else if (unit == ResourceStrings.GetString(4073))
			limit = cutoff.Date.AddHours(cutoff.Hour + TimeOffset.Value);
		else if (unit == ResourceStrings.GetString(4075))
			limit = cutoff.Date.AddHours(cutoff.Hour).AddMinutes(cutoff.Minute + TimeOffset.Value);

		// When TimeOffset is set but the unit matches no branch, the condition never matches.
		if (!limit.HasValue)
			return false;

		return timestamp > limit.Value;
	}
}
