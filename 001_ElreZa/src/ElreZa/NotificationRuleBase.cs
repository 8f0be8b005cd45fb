using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Extensions.Logging;

using Newtonsoft.Json;

/// <summary>
/// A notification rule as the rule store and the notification logger see it
/// </summary>
public interface LicenseInfo
{
	string Name { get; }
	string Code { get; }
	string Title { get; }
	string Path { get; }
	bool IsMatch(LogLevel eventType, int eventId, DateTime timestamp, DateTime cutoff);
	void Notify(LogLevel eventType, int eventId, string logMessage);
}

/// <summary>
/// Condition of a notification rule on the level, the event id and the time of a log entry
/// </summary>
public interface ILogCondition
{
	int? LogLevel { get; }
	int? EventId { get; }
	int? TimeOffset { get; }
	string TimeUnit { get; }
	bool Matches(LogLevel eventType, int id, DateTime timestamp, DateTime cutoff);
}

public abstract class NotificationRuleBase : LicenseInfo
{
	private string name;
	private string title;
	private IEnumerable<ILogCondition> conditions;

	public abstract string RuleType { get; }

	public string Name
	{
		get { return name; }
		set { name = value; }
	}

	public string Title
	{
		get { return title; }
		set { title = value; }
	}

	[JsonConverter(typeof(ConditionListConverter))]
	public IEnumerable<ILogCondition> Conditions
	{
		get { return conditions; }
		set { conditions = value; }
	}

	string LicenseInfo.Code => RuleType;

	string LicenseInfo.Path => Name;

	public bool IsMatch(LogLevel eventType, int eventId, DateTime timestamp, DateTime cutoff)
	{
		return Conditions.Any(condition => condition.Matches(eventType, eventId, timestamp, cutoff));
	}

	public abstract void Notify(LogLevel eventType, int eventId, string logMessage);
}
