/*
 * Contracts for licence sessions and the per-user records inside them. An ILicenseSession names
 * its ServerContextBase through Owner, lists its users as AddressRule items and reports itself as
 * an ILicenseSessionState whose Usages are ILicenseUsage records. Each AddressRule points back to
 * its session through Host. It yields an ILicenseUsage through GetLogState and a FeatureEntry
 * through Snapshot.
 */
using System;
using System.Collections.Generic;

public interface AddressRule
{
	string SessionId { get; }
	LicenseStatus Mode { get; }
	ILicenseSession Host { get; }
	ProductInfo Product { get; }
	LicenseInfo4 Tailoring { get; }
	string Tag { get; }
	string Label { get; }
	int RefCount { get; }
	DateTime CreatedAt { get; }
	DateTime LastChecked { get; }
	DateTime LastSeen { get; }
	
	FeatureEntry Snapshot();
	void OnRefreshed(LicenseRequest argRequest);
	void OnRenewed(JsonModel24 argRenewal);
	ILicenseUsage GetLogState();
	void OnStart();
	void OnStop();
}

public interface ILicenseUsage
{
	string Name { get; }
	LicenseStatus Kind { get; }
	int Count { get; }
	ProductInfo Owner { get; }
	LicenseInfo4 Source { get; }
	string Note { get; }
	string Code { get; }
	DateTime Issued { get; }
	DateTime Expires { get; }
	DateTime Updated { get; }
}

public interface FeatureEntry
{
	string Code { get; }
	LicenseStatus Kind { get; }
	int Level { get; }
	ProductInfo Owner { get; }
	LicenseInfo4 Terms { get; }
	string Host { get; }
	string Tag { get; }
	DateTime IssuedAt { get; }
	DateTime ExpiresAt { get; }
}

public interface ILicenseSession
{
	string Title { get; }
	ServerContextBase Owner { get; }
	int TotalCount { get; }
	int AvailableCount { get; }
	LicenseMode Mode { get; }
	IEnumerable<AddressRule> Users { get; }
	string Description { get; }
	uint Version { get; }
	bool IsActive { get; }
	bool IsTrial { get; }
	DateTime CreatedAt { get; }
	DateTime ExpiresAt { get; }
	
	/// <summary>
	/// Returns the same JsonModel25 type as ServerContextBase.GetProduct, which also takes an
	/// acquire flag.
	/// </summary>
	JsonModel25 Acquire(bool force);
	bool IsAllowed(LicenseResource2 resource);
	ActivationRequest Check(LicenseResource2 resource, LicenseMode mode);
	ActivationRequest Lookup(LicenseResource2 resource);
	ActivationRequest Find(LicenseRequest request);
	int CountUsed(ProductRequest request);
	void Register(CheckInReason reason);
	void Apply(JsonModel24 model);
	void Resolve(ClientInfo client);
	void SetEnabled(bool enabled);
	void SetVisible(bool visible);
	/// <summary>
	/// detailed defaults to false and is compiled into each call site, so a plain GetState() passes
	/// false.
	/// </summary>
	ILicenseSessionState GetState(bool detailed = false);
	void Reset();
	void Release();
}

public interface ILicenseSessionState
{
	string Key { get; }
	int CheckedOutCount { get; }
	int MaxCount { get; }
	LicenseMode Kind { get; }
	IEnumerable<ILicenseUsage> Usages { get; }
	string Owner { get; }
	uint Version { get; }
	bool IsActive { get; }
	bool IsOveruse { get; }
	DateTime CheckedOutAt { get; }
	DateTime ExpiresAt { get; }
}
