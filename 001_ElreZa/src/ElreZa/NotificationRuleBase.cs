/*
 * Base for notification rules. It holds a name, a title and conditions read through
 * ConditionListConverter, exposes RuleType and Name as the LicenseInfo Code and Path, and reports
 * a match when any condition matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Extensions.Logging;

using Newtonsoft.Json;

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

	/// <summary>
	/// Any returns false for an empty list, and a null Conditions throws ArgumentNullException.
	/// </summary>
	public bool IsMatch(LogLevel eventType, int eventId, DateTime timestamp, DateTime cutoff)
	{
		return Conditions.Any(condition => condition.Matches(eventType, eventId, timestamp, cutoff));
	}

	public abstract void Notify(LogLevel eventType, int eventId, string logMessage);
}
