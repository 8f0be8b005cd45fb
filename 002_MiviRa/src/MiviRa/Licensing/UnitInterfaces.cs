using System;
using System.Collections.Generic;

public interface ILicenseUnit
{
	string UnitId { get; }
	UnitType UnitKind { get; }
	ILicenseEntry UnitPolicy { get; }
	LicenseKey UnitTerms { get; }
	VersionInfo UnitScope { get; }
	string UnitName { get; }
	string LicenseResourceUnitName { get; }
	int UnitRevision { get; }
	DateTime UnitCreated { get; }
	DateTime UnitUpdated { get; }
	DateTime UnitExpires { get; }
	
	IUnitSummary CreateUnit();
	void AddUnitOwner(LicenseResource2 owner);
	void AddUnitLicense(LicenseReference license);
	IUnitView GetUnitView();
	void ResetUnit();
	void ValidateUnit();
}

public interface IUnitView
{
	string ViewId { get; }
	UnitType ViewKind { get; }
	int ViewRevision { get; }
	LicenseKey ViewTerms { get; }
	VersionInfo ViewScope { get; }
	string ViewName { get; }
	string LicenseResourceUnitName { get; }
	DateTime ViewCreated { get; }
	DateTime ViewUpdated { get; }
	DateTime ViewExpires { get; }
}

public interface IUnitSummary
{
	string SummaryId { get; }
	UnitType SummaryKind { get; }
	int SummaryRevision { get; }
	LicenseKey SummaryTerms { get; }
	VersionInfo SummaryScope { get; }
	string SummaryName { get; }
	string LicenseResourceUnitName { get; }
	DateTime SummaryCreated { get; }
	DateTime SummaryUpdated { get; }
}

public interface ILicenseEntry
{
	string EntryKey { get; }
	IEntryResource EntryResource { get; }
	int EntryRevision { get; }
	int EntryVersion { get; }
	EntryPolicyKind EntryPolicy { get; }
	IEnumerable<ILicenseUnit> EntryUnits { get; }
	string EntryDescription { get; }
	uint EntryFlags { get; }
	bool IsPermanent { get; }
	bool IsDisabled { get; }
	DateTime EntryCreated { get; }
	DateTime EntryUpdated { get; }
	
	CacheItem CreateEntryView(bool includeDisabled);
	bool MatchesEntryKey(LicenseRecord2 record);
	LicenseEnvelope ApplyEntryPolicy(LicenseRecord2 record, EntryPolicyKind policy);
	LicenseEnvelope FindEntryUnit(LicenseRecord2 record);
	LicenseEnvelope FindEntryByKey(LicenseResource2 resource);
	int CountEntryUnits(LicenseEntry entry);
	void ApplyRule(RuleCode rule);
	void AttachEntryLicense(LicenseReference license);
	void AttachEntryProduct(LicenseAssignment assignment);
	void SetEntryPermanent(bool permanent);
	void SetEntryDisabled(bool disabled);
	IEntryUnit GetEntryUnit(bool includeDisabled = false);
	void ResetEntry();
	void RefreshEntry();
}

public interface IEntryUnit
{
	string UnitKey { get; }
	int UnitRevisionNumber { get; }
	int UnitVersion { get; }
	EntryPolicyKind UnitPolicyKind { get; }
	IEnumerable<IUnitView> UnitViews { get; }
	string UnitDescription { get; }
	uint UnitFlags { get; }
	bool IsPermanent { get; }
	bool IsDisabled { get; }
	DateTime UnitCreated { get; }
	DateTime UnitUpdated { get; }
}
