/*
 * Logging provider whose loggers call back into WriteLog. WriteLog loads the rules once, then, for
 * each rule, builds a throttling key and reads that key's last execution time. When the rule
 * matches, it records the current time before notifying.
 */
using System;
using System.Collections.Generic;

using Microsoft.Extensions.Logging;

public class NotificationLoggerProvider : ILoggerProvider
{
	private readonly IServiceConfigurationStore store;
	private readonly IExpirable mediator;

	protected bool isLoaded = false;
	public List<LicenseInfo> Rules = new List<LicenseInfo>();

	public NotificationLoggerProvider(IServiceConfigurationStore store, IExpirable mediator)
	{
		this.store = store;
		this.mediator = mediator;
	}

	public IServiceConfigurationStore Store
	{
		get { return store; }
	}

	public IExpirable Context
	{
		get { return mediator; }
	}

	public ILogger CreateLogger(string name)
	{
		return new ScopedLogger(name, this);
	}

	internal void WriteLog(DateTime logDate, LogLevel eventType, EventId eventId, OptionalString messageFormat, string logMessage)
	{
		EnsureRulesLoaded();

		foreach (LicenseInfo action in Rules)
		{
			// Rule Mail, event 7 and format X give the key Mail_7_X; without a format text the key
			// is Mail_7.
			string key = action.Name + "_" + eventId.Id.ToString() + (messageFormat.Text != null ? "_" + messageFormat.Text : "");
			DateTime lastExecuted = Store.GetLastExecuted(key, () => DateTime.MinValue);

			if (action.IsMatch(eventType, eventId.Id, logDate, lastExecuted))
			{
				Store.SetLastExecuted(key, Context.CurrentTime);
				action.Notify(eventType, eventId.Id, logMessage);
			}
		}
	}

	public void Dispose()
	{
	}

	protected virtual void EnsureRulesLoaded()
	{
		// The lock lets concurrent first calls load the rules only once. isLoaded is set only
		// after AddRange succeeds, so a load that throws is retried on the next call.
		lock (this)
		{
			if (isLoaded)
				return;
			Rules.AddRange(Store.LoadRules());

			isLoaded = true;
		}
	}
}
