using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[Newtonsoft.Json.JsonObjectAttribute(MemberSerialization = Newtonsoft.Json.MemberSerialization.OptIn)]
[Newtonsoft.Json.JsonConverterAttribute(typeof (MappedConverter<LicenseGroup>))]
public class LicenseGroup : ILicenseGroup
{
  private string label;
  private IEnumerable<ILicenseStatus> entries;

  [Newtonsoft.Json.JsonPropertyAttribute("a")]
  public string Label
  {
    get => this.label;
    set => this.label = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("b")]
  public IEnumerable<ILicenseStatus> Entries
  {
    get => this.entries;
    set => this.entries = value;
  }

  public static void ToJson(LicenseGroup group, Newtonsoft.Json.Linq.JObject json)
  {
    json[ResourceStrings.GetString(1283)] = (Newtonsoft.Json.Linq.JToken) group.Label;
    Newtonsoft.Json.Linq.JObject jobject = json;
    string key = ResourceStrings.GetString(1430);
    IEnumerable<ILicenseStatus> entries = group.Entries;
    Newtonsoft.Json.Linq.JToken local1 = (Newtonsoft.Json.Linq.JToken) JsonMapper.ToJsonArray<LicenseResource>(entries == null ? (LicenseResource[]) null : Enumerable.Cast<LicenseResource>((IEnumerable) entries)?.ToArray<LicenseResource>(), LicenseGroup.GroupConverterCache.EntryWriter ?? (LicenseGroup.GroupConverterCache.EntryWriter = new Action<LicenseResource, Newtonsoft.Json.Linq.JObject>(LicenseResource.ToJson)));
    jobject[key] = local1;
  }

  public static LicenseGroup FromJson(Newtonsoft.Json.Linq.JObject json)
  {
    return new LicenseGroup()
    {
      Label = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(3727)),
      Entries = JsonMapper.GetList<LicenseResource>(json, ResourceStrings.GetString(3721), LicenseGroup.GroupConverterCache.EntryReader ?? (LicenseGroup.GroupConverterCache.EntryReader = new Func<Newtonsoft.Json.Linq.JObject, LicenseResource>(LicenseResource.FromJson)))
    };
  }

  public static void PopulateFromJson(LicenseGroup group, Newtonsoft.Json.Linq.JObject json)
  {
    group.Label = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(3397));
    group.Entries = JsonMapper.GetList<LicenseResource>(json, ResourceStrings.GetString(3526), LicenseGroup.GroupConverterCache.EntryReader ?? (LicenseGroup.GroupConverterCache.EntryReader = new Func<Newtonsoft.Json.Linq.JObject, LicenseResource>(LicenseResource.FromJson)));
  }

  private static class GroupConverterCache
  {
    public static Action<LicenseResource, Newtonsoft.Json.Linq.JObject> EntryWriter;
    public static Func<Newtonsoft.Json.Linq.JObject, LicenseResource> EntryReader;
  }
}
