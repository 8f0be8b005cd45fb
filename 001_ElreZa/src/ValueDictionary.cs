/*
 * Keeps license sessions keyed by instance id in a plain dictionary, passing each registry call
 * straight through to it.
 */
using System.Collections.Generic;

public class ValueDictionary : ISessionRegistry
{
	protected Dictionary<string, ILicenseSession> values = new Dictionary<string, ILicenseSession>();

	public int Count { get { return values.Count; } }
	public IEnumerable<string> Keys { get { return values.Keys; } }

	public void Register(string instanceId, ILicenseSession instanceData)
	{
		// The indexer replaces an existing session with the same id instead of throwing.
		values[instanceId] = instanceData;
	}

	public bool TryGetSession(string instanceId, out ILicenseSession instanceData)
	{
		return values.TryGetValue(instanceId, out instanceData);
	}

	public void Unregister(string instanceId)
	{
		// Removing an id that is not present does nothing.
		values.Remove(instanceId);
	}

	public bool ContainsKey(string instanceId)
	{
		return values.ContainsKey(instanceId);
	}
}
