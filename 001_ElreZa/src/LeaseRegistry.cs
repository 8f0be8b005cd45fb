/*
 * Keeps the latest LicenseEvent per string key in memory, answers lookups that must also match the
 * event's Kind, and tests for or removes entries whose Timestamp falls before a given cutoff,
 * logging each removed key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;

public partial class LeaseRegistry : ILeaseRegistry {
	private Dictionary<string , LicenseEvent> entries;
	private readonly ILogger logger;

		#region License server
	/// <summary>
	/// Ctor
	/// </summary>
	/// <param name="logger">logger</param>
	public LeaseRegistry(ILogger<LicenseServerLogCategory> logger){
		entries = new Dictionary<string, LicenseEvent>();
		this.logger = logger;
	}
	
	/// <summary>
	/// Logger
	/// </summary>
	public ILogger Logger  => logger;

	public void Report(string a , LicenseEvent b){
		// Overwrites any earlier event under the same key, so only the most recent report per key
		// is kept.
		entries[a] = b;
	}
	
	public bool TryGetEvent(string id,
				LicenseFlag cd,
				out LicenseEvent r){
		// A key holding an event of another Kind counts as a miss, and r is reset to null in every
		// miss.
		if(entries.TryGetValue(id , out r)){
			if(r.Kind == cd){
				return true;
			}
		}
		r = null;
		return false;
	}
	
	public bool HasExpired(DateTime cutoff){
		return entries.Values.Any(x => x.Timestamp < cutoff);
	}
	
	public void PurgeExpired(DateTime cutoff){
		// Keys are copied to a list first because removing from a Dictionary while enumerating it
		// throws; an entry stamped exactly at cutoff is kept.
		var toRemove = entries
			.Where(kvp => kvp.Value.Timestamp < cutoff)
			.Select(kvp => kvp.Key)
			.ToList();
		
		foreach (var key in toRemove) {
			entries.Remove(key);
			LogHelper.Log(Logger,new EventId(1010001180),key);
		}
	}
		#endregion
}
