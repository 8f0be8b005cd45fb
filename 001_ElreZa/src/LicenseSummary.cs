using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[Newtonsoft.Json.JsonObjectAttribute(MemberSerialization = Newtonsoft.Json.MemberSerialization.OptIn)]
[Newtonsoft.Json.JsonConverterAttribute(typeof (MappedConverter<LicenseSummary>))]
public class LicenseSummary
{
  private string title;
  private int version;
  private int level;
  private LicenseMode kind;
  private LicenseSessionState[] items;
  private string owner;
  private uint flags;
  private bool isEnabled;
  private bool isTrial;

  [Newtonsoft.Json.JsonPropertyAttribute("a")]
  public string Title
  {
    get => this.title;
    set => this.title = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("b")]
  public int Version
  {
    get => this.version;
    set => this.version = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("c")]
  public int Level
  {
    get => this.level;
    set => this.level = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("d")]
  public LicenseMode Kind
  {
    get => this.kind;
    set => this.kind = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("e")]
  public LicenseSessionState[] Items
  {
    get => this.items;
    set => this.items = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("f")]
  public string Owner
  {
    get => this.owner;
    set => this.owner = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("h")]
  public uint Flags
  {
    get => this.flags;
    set => this.flags = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("i")]
  public bool IsEnabled
  {
    get => this.isEnabled;
    set => this.isEnabled = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("j")]
  public bool IsTrial
  {
    get => this.isTrial;
    set => this.isTrial = value;
  }

  public static void ToJson(LicenseSummary summary, Newtonsoft.Json.Linq.JObject json)
  {
    json[ResourceStrings.GetString(1927)] = (Newtonsoft.Json.Linq.JToken) summary.Title;
    json[ResourceStrings.GetString(1638)] = (Newtonsoft.Json.Linq.JToken) summary.Version;
    json[ResourceStrings.GetString(1634)] = (Newtonsoft.Json.Linq.JToken) summary.Level;
    json[ResourceStrings.GetString(1644)] = (Newtonsoft.Json.Linq.JToken) (int) summary.Kind;
    Newtonsoft.Json.Linq.JObject jobject = json;
    string key1 = ResourceStrings.GetString(1646);
    LicenseSessionState[] items = summary.Items;
    Action<LicenseSessionState, Newtonsoft.Json.Linq.JObject> writer = LicenseSummary.SummaryConverterCache.ItemWriter ?? (LicenseSummary.SummaryConverterCache.ItemWriter = new Action<LicenseSessionState, Newtonsoft.Json.Linq.JObject>(LicenseSessionState.WriteJson));
    Newtonsoft.Json.Linq.JToken local = (Newtonsoft.Json.Linq.JToken) JsonMapper.ToJsonArray<LicenseSessionState>(items == null ? (LicenseSessionState[]) null : Enumerable.Cast<LicenseSessionState>((IEnumerable) items)?.ToArray<LicenseSessionState>(), writer);
    jobject[key1] = local;
    json[ResourceStrings.GetString(1640)] = (Newtonsoft.Json.Linq.JToken) summary.Owner;
    json[ResourceStrings.GetString(1620)] = (Newtonsoft.Json.Linq.JToken) summary.Flags;
    json[ResourceStrings.GetString(1607)] = (Newtonsoft.Json.Linq.JToken) summary.IsEnabled;
    json[ResourceStrings.GetString(1601)] = (Newtonsoft.Json.Linq.JToken) summary.IsTrial;
  }

  public static LicenseSummary FromJson(Newtonsoft.Json.Linq.JObject json)
  {
    return new LicenseSummary()
    {
      Title = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(1603)),
      Version = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(1615)),
      Level = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(15349)),
      Kind = JsonMapper.GetValue<LicenseMode>(json, ResourceStrings.GetString(15351)),
      Items = JsonMapper.GetList<LicenseSessionState>(json, ResourceStrings.GetString(15353), LicenseSummary.SummaryConverterCache.ItemReader ?? (LicenseSummary.SummaryConverterCache.ItemReader = new Func<Newtonsoft.Json.Linq.JObject, LicenseSessionState>(LicenseSessionState.FromJson))).ToArray<LicenseSessionState>(),
      Owner = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(14870)),
      Flags = JsonMapper.GetValue<uint>(json, ResourceStrings.GetString(15034)),
      IsEnabled = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(15012)),
      IsTrial = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(15014))
    };
  }

  public static void PopulateFromJson(LicenseSummary summary, Newtonsoft.Json.Linq.JObject json)
  {
    summary.Title = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(15008));
    summary.Version = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(10644));
    summary.Level = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(10654));
    summary.Kind = JsonMapper.GetValue<LicenseMode>(json, ResourceStrings.GetString(22055));
    summary.Items = JsonMapper.GetList<LicenseSessionState>(json, ResourceStrings.GetString(22058), LicenseSummary.SummaryConverterCache.ItemReader ?? (LicenseSummary.SummaryConverterCache.ItemReader = new Func<Newtonsoft.Json.Linq.JObject, LicenseSessionState>(LicenseSessionState.FromJson))).ToArray<LicenseSessionState>();
    summary.Owner = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(22046));
    summary.Flags = JsonMapper.GetValue<uint>(json, ResourceStrings.GetString(22018));
    summary.IsEnabled = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(22028));
    summary.IsTrial = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(22030));
  }

  private static class SummaryConverterCache
  {
    public static Action<LicenseSessionState, Newtonsoft.Json.Linq.JObject> ItemWriter;
    public static Func<Newtonsoft.Json.Linq.JObject, LicenseSessionState> ItemReader;
  }
}

/// <summary>
/// The log view of a lock block (ClientLockSession.GetState)
/// </summary>
[Newtonsoft.Json.JsonObjectAttribute(MemberSerialization = Newtonsoft.Json.MemberSerialization.OptIn)]
[Newtonsoft.Json.JsonConverterAttribute(typeof (MappedConverter<LicenseSnapshot>))]
public class LicenseSnapshot : ILicenseSessionState
{
  public string Key { get; set; }
  public int CheckedOutCount { get; set; }
  public int MaxCount { get; set; }
  public LicenseMode Kind { get; set; }
  public IEnumerable<ILicenseUsage> Usages { get; set; }
  public string Owner { get; set; }
  public uint Version { get; set; }
  public bool IsActive { get; set; }
  public bool IsOveruse { get; set; }
  public DateTime CheckedOutAt { get; set; }
  public DateTime ExpiresAt { get; set; }

  public static void ToJson(LicenseSnapshot snapshot, Newtonsoft.Json.Linq.JObject json)
  {
    json[nameof(Key)] = snapshot.Key;
    json[nameof(CheckedOutCount)] = snapshot.CheckedOutCount;
    json[nameof(MaxCount)] = snapshot.MaxCount;
    json[nameof(Kind)] = (int) snapshot.Kind;
    json[nameof(Usages)] = JsonMapper.ToJsonArray<LicenseEntry>(snapshot.Usages?.Cast<LicenseEntry>().ToArray(), LicenseEntry.ToJson);
    json[nameof(Owner)] = snapshot.Owner;
    json[nameof(Version)] = snapshot.Version;
    json[nameof(IsActive)] = snapshot.IsActive;
    json[nameof(IsOveruse)] = snapshot.IsOveruse;
    json[nameof(CheckedOutAt)] = snapshot.CheckedOutAt;
    json[nameof(ExpiresAt)] = snapshot.ExpiresAt;
  }

  public static LicenseSnapshot FromJson(Newtonsoft.Json.Linq.JObject json)
  {
    return new LicenseSnapshot()
    {
      Key = JsonMapper.GetValue<string>(json, nameof(Key)),
      CheckedOutCount = JsonMapper.GetValue<int>(json, nameof(CheckedOutCount)),
      MaxCount = JsonMapper.GetValue<int>(json, nameof(MaxCount)),
      Kind = JsonMapper.GetValue<LicenseMode>(json, nameof(Kind)),
      Usages = JsonMapper.GetList<LicenseEntry>(json, nameof(Usages), LicenseEntry.FromJson),
      Owner = JsonMapper.GetValue<string>(json, nameof(Owner)),
      Version = JsonMapper.GetValue<uint>(json, nameof(Version)),
      IsActive = JsonMapper.GetValue<bool>(json, nameof(IsActive)),
      IsOveruse = JsonMapper.GetValue<bool>(json, nameof(IsOveruse)),
      CheckedOutAt = JsonMapper.GetValue<DateTime>(json, nameof(CheckedOutAt)),
      ExpiresAt = JsonMapper.GetValue<DateTime>(json, nameof(ExpiresAt))
    };
  }
}
