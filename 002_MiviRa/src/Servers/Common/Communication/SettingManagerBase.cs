/*
 * Writes a named settings tree to an ILicenseRegistry at most once per instance and deletes it on
 * request. DeleteSettings first ensures the tree was written, and subclasses supply its tables by
 * overriding BuildSettingsValues.
 */
using System;
using System.Collections.Generic;
using System.Threading;

public abstract class UserSettingsBase
{
	readonly ILicenseRegistry _store;

	readonly ILicenseExpiry _options;

	protected string settingsName;

	protected bool isWritten;

	protected object syncLock = new object();

	public UserSettingsBase(ILicenseRegistry store, ILicenseExpiry options, string name)
	{
		_store = store;
		_options = options;
		settingsName = name;
	}

	public ILicenseRegistry Store => _store;

	public ILicenseExpiry Options => _options;

	public virtual void DeleteSettings()
	{
		EnsureSettingsWritten();
		Store.DeleteTree(settingsName);
	}

	protected virtual void EnsureSettingsWritten()
	{
		if (!isWritten)
		{
			object lockThis = syncLock;
			bool lockWasTaken = false;

			try
			{
				Monitor.Enter(lockThis, ref lockWasTaken);
				// The flag is checked again inside the lock because another thread may have
				// written between the first test and Monitor.Enter. isWritten is set only after
				// AddSetting returns, so a write that throws leaves it false and the next call
				// retries.
				if (!isWritten)
				{
					Store.AddSetting(settingsName, BuildSettingsValues());
					isWritten = true;
				}
			}
			finally
			{
				if (lockWasTaken)
					Monitor.Exit(lockThis);
			}
		}
	}

	protected virtual IEnumerable<(string tableName, Func<IEnumerable<(string name, string expression, string defaultValue)>> reflectionCallback)> BuildSettingsValues()
	{
		return new (string tableName, Func<IEnumerable<(string name, string expression, string defaultValue)>> reflectionCallback)[0];
	}
}
