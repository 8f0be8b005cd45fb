using System;

[Newtonsoft.Json.JsonObjectAttribute(MemberSerialization = Newtonsoft.Json.MemberSerialization.OptIn)]
[Newtonsoft.Json.JsonConverterAttribute(typeof (MappedConverter<LicenseEntry>))]
public class LicenseEntry : ILicenseUsage
{
  private string name;
  private LicenseStatus kind;
  private int count;
  private ProductInfo owner;
  private LicenseInfo4 source;
  private string note;
  private string code;
  private DateTime issued;
  private DateTime expires;
  private DateTime updated;

  [Newtonsoft.Json.JsonPropertyAttribute("a")]
  public string Name
  {
    get => this.name;
    set => this.name = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("i")]
  public LicenseStatus Kind
  {
    get => this.kind;
    set => this.kind = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("b")]
  public int Count
  {
    get => this.count;
    set => this.count = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("e")]
  public ProductInfo Owner
  {
    get => this.owner;
    set => this.owner = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("j")]
  public LicenseInfo4 Source
  {
    get => this.source;
    set => this.source = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("f")]
  public string Note
  {
    get => this.note;
    set => this.note = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("g")]
  public string Code
  {
    get => this.code;
    set => this.code = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("c")]
  public DateTime Issued
  {
    get => this.issued;
    set => this.issued = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("d")]
  public DateTime Expires
  {
    get => this.expires;
    set => this.expires = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("h")]
  public DateTime Updated
  {
    get => this.updated;
    set => this.updated = value;
  }

  public LicenseEntry()
  {
  }

  [Newtonsoft.Json.JsonConstructor]
  public LicenseEntry(
    [Newtonsoft.Json.JsonProperty("e")] ProductInfo owner,
    [Newtonsoft.Json.JsonProperty("j")] LicenseInfo4 source)
  {
    this.Owner = owner;
    this.Source = source;
  }

  public static void ToJson(LicenseEntry entry, Newtonsoft.Json.Linq.JObject json)
  {
    json[ResourceStrings.GetString(1642)] = (Newtonsoft.Json.Linq.JToken) entry.Name;
    json[ResourceStrings.GetString(1622)] = (Newtonsoft.Json.Linq.JToken) (int) entry.Kind;
    json[ResourceStrings.GetString(1627)] = (Newtonsoft.Json.Linq.JToken) entry.Count;
    json[ResourceStrings.GetString(1605)] = (Newtonsoft.Json.Linq.JToken) JsonMapper.ToJsonObject<ProductInfo>(entry.Owner, LicenseEntry.DetailConverterCache.WriteOwner ?? (LicenseEntry.DetailConverterCache.WriteOwner = new Action<ProductInfo, Newtonsoft.Json.Linq.JObject>(ProductInfo.Serialize)));
    json[ResourceStrings.GetString(1585)] = (Newtonsoft.Json.Linq.JToken) JsonMapper.ToJsonObject<LicenseInfo4>(entry.Source, LicenseEntry.DetailConverterCache.WriteSource ?? (LicenseEntry.DetailConverterCache.WriteSource = new Action<LicenseInfo4, Newtonsoft.Json.Linq.JObject>(LicenseInfo4.ToJson)));
    json[ResourceStrings.GetString(1597)] = (Newtonsoft.Json.Linq.JToken) entry.Note;
    json[ResourceStrings.GetString(1599)] = (Newtonsoft.Json.Linq.JToken) entry.Code;
    json[ResourceStrings.GetString(1595)] = (Newtonsoft.Json.Linq.JToken) entry.Issued;
    json[ResourceStrings.GetString(1538)] = (Newtonsoft.Json.Linq.JToken) entry.Expires;
    json[ResourceStrings.GetString(1550)] = (Newtonsoft.Json.Linq.JToken) entry.Updated;
  }

  public static LicenseEntry FromJson(Newtonsoft.Json.Linq.JObject json)
  {
    return new LicenseEntry(JsonMapper.GetObject<ProductInfo>(json, ResourceStrings.GetString(1782), LicenseEntry.DetailConverterCache.ReadOwner ?? (LicenseEntry.DetailConverterCache.ReadOwner = new Func<Newtonsoft.Json.Linq.JObject, ProductInfo>(ProductInfo.Deserialize))), JsonMapper.GetObject<LicenseInfo4>(json, ResourceStrings.GetString(1745), LicenseEntry.DetailConverterCache.ReadSource ?? (LicenseEntry.DetailConverterCache.ReadSource = new Func<Newtonsoft.Json.Linq.JObject, LicenseInfo4>(LicenseInfo4.FromJson))))
    {
      Name = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(1697)),
      Kind = JsonMapper.GetValue<LicenseStatus>(json, ResourceStrings.GetString(1327)),
      Count = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(820)),
      Note = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(723)),
      Code = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(714)),
      Issued = JsonMapper.GetValue<DateTime>(json, ResourceStrings.GetString(692)),
      Expires = JsonMapper.GetValue<DateTime>(json, ResourceStrings.GetString(702)),
      Updated = JsonMapper.GetValue<DateTime>(json, ResourceStrings.GetString(679))
    };
  }

  public static void PopulateFromJson(LicenseEntry entry, Newtonsoft.Json.Linq.JObject json)
  {
    entry.Name = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(659));
    entry.Kind = JsonMapper.GetValue<LicenseStatus>(json, ResourceStrings.GetString(669));
    entry.Count = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(671));
    entry.Owner = JsonMapper.GetObject<ProductInfo>(json, ResourceStrings.GetString(665), LicenseEntry.DetailConverterCache.ReadOwner ?? (LicenseEntry.DetailConverterCache.ReadOwner = new Func<Newtonsoft.Json.Linq.JObject, ProductInfo>(ProductInfo.Deserialize)));
    entry.Source = JsonMapper.GetObject<LicenseInfo4>(json, ResourceStrings.GetString(369), LicenseEntry.DetailConverterCache.ReadSource ?? (LicenseEntry.DetailConverterCache.ReadSource = new Func<Newtonsoft.Json.Linq.JObject, LicenseInfo4>(LicenseInfo4.FromJson)));
    entry.Note = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(361));
    entry.Code = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(341));
    entry.Issued = JsonMapper.GetValue<DateTime>(json, ResourceStrings.GetString(346));
    entry.Expires = JsonMapper.GetValue<DateTime>(json, ResourceStrings.GetString(333));
    entry.Updated = JsonMapper.GetValue<DateTime>(json, ResourceStrings.GetString(276));
  }

  private static class DetailConverterCache
  {
    public static Action<ProductInfo, Newtonsoft.Json.Linq.JObject> WriteOwner;
    public static Action<LicenseInfo4, Newtonsoft.Json.Linq.JObject> WriteSource;
    public static Func<Newtonsoft.Json.Linq.JObject, ProductInfo> ReadOwner;
    public static Func<Newtonsoft.Json.Linq.JObject, LicenseInfo4> ReadSource;
  }
}
