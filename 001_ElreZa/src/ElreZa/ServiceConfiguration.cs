/*
 * Stores notification rules as JSON text in the Actions section and rebuilds rule objects by their
 * RuleType value. It also keeps per-key last-execution times under a separate section. Each load,
 * parse, save and timestamp method calls EnsureSaved before touching the store. BuildEntries names
 * two sections, one of them filled from records read from a JSON file beside the assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class ActionRuleStore : DeferredReportBase, IServiceConfigurationStore
{
	public const string ActionsSectionName = "Actions";

	public const string LastExecutedKey = "ActionsLastExecuted";

	public const string KeySeparator = "_";

	public const string JsonFormat = "Json";

	public ActionRuleStore(ConfigStore store, IExpirable mediator) : base(store, mediator, ActionsSectionName)
	{
	}

	public virtual IEnumerable<LicenseInfo> LoadRules()
	{
		EnsureSaved();

		// Only records whose second field equals Json are parsed; all others are skipped.
		foreach (var (Key, Title, Template) in Store.GetAll(ActionsSectionName))
		{
			if (Title == JsonFormat)
				yield return ParseRule(JsonConvert.DeserializeObject<JObject>(Template));
		}
	}

	public virtual LicenseInfo ParseRule(string key)
	{
		EnsureSaved();
		// A missing record falls back to null, and the method then returns null.
		string json = Store.Get(ActionsSectionName, key, JsonFormat, () => null);
		if (!string.IsNullOrEmpty(json))
		{
			JObject data = JsonConvert.DeserializeObject<JObject>(json);

			return ParseRule(data);
		}
		return null;
	}

	public virtual LicenseInfo ParseRule(JObject data)
	{
		EnsureSaved();

		// If the JSON has no RuleType property, the indexer yields null and ToString throws
		// NullReferenceException.
		string type = data[nameof(NotificationRuleBase.RuleType)].ToString();

		switch (type)
		{
			case SendMailRule.SendMailType:
				return data.ToObject<SendMailRule>();

			case WindowsEventLogProvider.WriteEventLogOperation:
				return data.ToObject<WindowsEventLogProvider>();
		}
		// A type string that matches neither case throws instead of returning null.
		throw new InvalidOperationException("Type " + type + " is not defined.");
	}

	public virtual void SaveRule(LicenseInfo action)
	{
		EnsureSaved();

		// Stored under the rule name with Json as the second field, which is what LoadRules and
		// ParseRule(string) look for.
		Store.TryAdd(ActionsSectionName, action.Name, JsonFormat, JsonConvert.SerializeObject(action));
	}

	public virtual DateTime GetLastExecuted(string key, Func<DateTime> getDefaultValue)
	{
		EnsureSaved();

		return StoreExtensions.GetDateTime(Store, LastExecutedKey, KeySeparator, key, getDefaultValue);
	}

	public virtual void SetLastExecuted(string key, DateTime lastExecuted)
	{
		EnsureSaved();

		StoreExtensions.SetDateTime(Store, LastExecutedKey, KeySeparator, key, lastExecuted);
	}

	protected override IEnumerable<(string, Func<IEnumerable<(string, string, string)>>)> BuildEntries()
	{
		return new (string, Func<IEnumerable<(string, string, string)>>)[]
		{
			(ResourceStrings.GetString(22435), () => LoadRuleRecords()),
			(ResourceStrings.GetString(22443), () => Enumerable.Empty<(string, string, string)>())
		};
	}

	/// <summary>
	/// Reads a file in the assembly's directory as an ItemCollection and yields one record per
	/// item: its name, a resource string and the item serialized back to JSON.
	/// </summary>
	public static IEnumerable<(string Key, string Title, string Template)> LoadRuleRecords()
	{
		ItemCollection items = JsonConvert.DeserializeObject<ItemCollection>(File.ReadAllText(Path.Combine(TypeExtensions.GetAssemblyDirectory(typeof(ActionRuleStore)), ResourceStrings.GetString(124))));

		foreach (LicenseInfo action in items.Items)
		{
			yield return (action.Name, ResourceStrings.GetString(202), JsonConvert.SerializeObject(action));
		}
	}

	ConfigStore IServiceConfigurationStore.Host
	{
		get
		{ return Store; }
	}
}
