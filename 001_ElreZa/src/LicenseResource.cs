using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[Newtonsoft.Json.JsonObjectAttribute(MemberSerialization = Newtonsoft.Json.MemberSerialization.OptIn)]
[Newtonsoft.Json.JsonConverterAttribute(typeof (MappedConverter<LicenseResource>))]
public class LicenseResource : ILicenseStatus
{
  private string name;
  private PellaRix.LicenseResourceType resourceType;
  private LicenseInfo4 owner;
  private ILicenseInfo key;
  private ActivationRecord policy;
  private IEnumerable<ILicenseSessionState> features;
  private int[] codes;
  private int[] ids;
  private DateTime expiry;

  [Newtonsoft.Json.JsonPropertyAttribute("a")]
  public string Name
  {
    get => this.name;
    set => this.name = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("g")]
  public PellaRix.LicenseResourceType ResourceType
  {
    get => this.resourceType;
    set => this.resourceType = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("b")]
  public LicenseInfo4 Owner
  {
    get => this.owner;
    set => this.owner = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("c")]
  public ILicenseInfo Key
  {
    get => this.key;
    set => this.key = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("d")]
  public ActivationRecord Policy
  {
    get => this.policy;
    set => this.policy = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("e")]
  public IEnumerable<ILicenseSessionState> Features
  {
    get => this.features;
    set => this.features = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("f")]
  public int[] Codes
  {
    get => this.codes;
    set => this.codes = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("h")]
  public int[] Ids
  {
    get => this.ids;
    set => this.ids = value;
  }

  [Newtonsoft.Json.JsonPropertyAttribute("i")]
  public DateTime Expiry
  {
    get => this.expiry;
    set => this.expiry = value;
  }

  public static void ToJson(LicenseResource resource, Newtonsoft.Json.Linq.JObject json)
  {
    json[ResourceStrings.GetString(1277)] = (Newtonsoft.Json.Linq.JToken) resource.Name;
    json[ResourceStrings.GetString(1217)] = (Newtonsoft.Json.Linq.JToken) (int) resource.ResourceType;
    json[ResourceStrings.GetString(1159)] = (Newtonsoft.Json.Linq.JToken) JsonMapper.ToJsonObject<LicenseInfo4>(resource.Owner, LicenseResource.ResourceConverterCache.OwnerWriter ?? (LicenseResource.ResourceConverterCache.OwnerWriter = new Action<LicenseInfo4, Newtonsoft.Json.Linq.JObject>(LicenseInfo4.ToJson)));
    json[ResourceStrings.GetString(13439)] = (Newtonsoft.Json.Linq.JToken) JsonMapper.ToJsonObject<ProductSettings>((object) resource.Key as ProductSettings, LicenseResource.ResourceConverterCache.KeyWriter ?? (LicenseResource.ResourceConverterCache.KeyWriter = new Action<ProductSettings, Newtonsoft.Json.Linq.JObject>(ProductSettings.SaveToJson)));
    json[ResourceStrings.GetString(13433)] = (Newtonsoft.Json.Linq.JToken) JsonMapper.ToJsonObject<LicenseData2>((object) resource.Policy as LicenseData2, LicenseResource.ResourceConverterCache.PolicyWriter ?? (LicenseResource.ResourceConverterCache.PolicyWriter = new Action<LicenseData2, Newtonsoft.Json.Linq.JObject>(LicenseData2.ToJson)));
    Newtonsoft.Json.Linq.JObject jobject = json;
    string key1 = ResourceStrings.GetString(13435);
    IEnumerable<ILicenseSessionState> features = resource.Features;
    Newtonsoft.Json.Linq.JToken local = (Newtonsoft.Json.Linq.JToken) JsonMapper.ToJsonArray<LicenseSnapshot>(features == null ? (LicenseSnapshot[]) null : Enumerable.Cast<LicenseSnapshot>((IEnumerable) features)?.ToArray<LicenseSnapshot>(), LicenseResource.ResourceConverterCache.FeatureWriter ?? (LicenseResource.ResourceConverterCache.FeatureWriter = new Action<LicenseSnapshot, Newtonsoft.Json.Linq.JObject>(LicenseSnapshot.ToJson)));
    jobject[key1] = local;
    json[ResourceStrings.GetString(13415)] = resource.Codes == null ? (Newtonsoft.Json.Linq.JToken) null : (Newtonsoft.Json.Linq.JToken) new Newtonsoft.Json.Linq.JArray((object) Enumerable.ToArray<int>((IEnumerable<int>) resource.Codes));
    json[ResourceStrings.GetString(13409)] = resource.Ids == null ? (Newtonsoft.Json.Linq.JToken) null : (Newtonsoft.Json.Linq.JToken) new Newtonsoft.Json.Linq.JArray((object) Enumerable.ToArray<int>((IEnumerable<int>) resource.Ids));
    json[ResourceStrings.GetString(13411)] = (Newtonsoft.Json.Linq.JToken) resource.Expiry;
  }

  public static LicenseResource FromJson(Newtonsoft.Json.Linq.JObject json)
  {
    return new LicenseResource()
    {
      Name = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(13368)),
      ResourceType = JsonMapper.GetValue<PellaRix.LicenseResourceType>(json, ResourceStrings.GetString(13317)),
      Owner = JsonMapper.GetObject<LicenseInfo4>(json, ResourceStrings.GetString(13099), LicenseResource.ResourceConverterCache.OwnerReader ?? (LicenseResource.ResourceConverterCache.OwnerReader = new Func<Newtonsoft.Json.Linq.JObject, LicenseInfo4>(LicenseInfo4.FromJson))),
      Key = JsonMapper.GetObject<ProductSettings>(json, ResourceStrings.GetString(13079), LicenseResource.ResourceConverterCache.KeyReader ?? (LicenseResource.ResourceConverterCache.KeyReader = new Func<Newtonsoft.Json.Linq.JObject, ProductSettings>(ProductSettings.FromJson))),
      Policy = JsonMapper.GetObject<LicenseData2>(json, ResourceStrings.GetString(13075), LicenseResource.ResourceConverterCache.PolicyReader ?? (LicenseResource.ResourceConverterCache.PolicyReader = new Func<Newtonsoft.Json.Linq.JObject, LicenseData2>(LicenseData2.FromJson))),
      Features = JsonMapper.GetList<LicenseSnapshot>(json, ResourceStrings.GetString(13087), LicenseResource.ResourceConverterCache.FeatureReader ?? (LicenseResource.ResourceConverterCache.FeatureReader = new Func<Newtonsoft.Json.Linq.JObject, LicenseSnapshot>(LicenseSnapshot.FromJson))),
      Codes = JsonMapper.GetValue<int[]>(json, ResourceStrings.GetString(12951)),
      Ids = JsonMapper.GetValue<int[]>(json, ResourceStrings.GetString(12947)),
      Expiry = JsonMapper.GetValue<DateTime>(json, ResourceStrings.GetString(15355))
    };
  }

  public static void PopulateFromJson(LicenseResource resource, Newtonsoft.Json.Linq.JObject json)
  {
    resource.Name = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(15329));
    resource.ResourceType = JsonMapper.GetValue<PellaRix.LicenseResourceType>(json, ResourceStrings.GetString(15342));
    resource.Owner = JsonMapper.GetObject<LicenseInfo4>(json, ResourceStrings.GetString(15336), LicenseResource.ResourceConverterCache.OwnerReader ?? (LicenseResource.ResourceConverterCache.OwnerReader = new Func<Newtonsoft.Json.Linq.JObject, LicenseInfo4>(LicenseInfo4.FromJson)));
    resource.Key = JsonMapper.GetObject<ProductSettings>(json, ResourceStrings.GetString(15338), LicenseResource.ResourceConverterCache.KeyReader ?? (LicenseResource.ResourceConverterCache.KeyReader = new Func<Newtonsoft.Json.Linq.JObject, ProductSettings>(ProductSettings.FromJson)));
    resource.Policy = JsonMapper.GetObject<LicenseData2>(json, ResourceStrings.GetString(15316), LicenseResource.ResourceConverterCache.PolicyReader ?? (LicenseResource.ResourceConverterCache.PolicyReader = new Func<Newtonsoft.Json.Linq.JObject, LicenseData2>(LicenseData2.FromJson)));
    resource.Features = JsonMapper.GetList<LicenseSnapshot>(json, ResourceStrings.GetString(15318), LicenseResource.ResourceConverterCache.FeatureReader ?? (LicenseResource.ResourceConverterCache.FeatureReader = new Func<Newtonsoft.Json.Linq.JObject, LicenseSnapshot>(LicenseSnapshot.FromJson)));
    resource.Codes = JsonMapper.GetValue<int[]>(json, ResourceStrings.GetString(15312));
    resource.Ids = JsonMapper.GetValue<int[]>(json, ResourceStrings.GetString(15294));
    resource.Expiry = JsonMapper.GetValue<DateTime>(json, ResourceStrings.GetString(15234));
  }

  private static class ResourceConverterCache
  {
    public static Action<LicenseInfo4, Newtonsoft.Json.Linq.JObject> OwnerWriter;
    public static Action<ProductSettings, Newtonsoft.Json.Linq.JObject> KeyWriter;
    public static Action<LicenseData2, Newtonsoft.Json.Linq.JObject> PolicyWriter;
    public static Action<LicenseSnapshot, Newtonsoft.Json.Linq.JObject> FeatureWriter;
    public static Func<Newtonsoft.Json.Linq.JObject, LicenseInfo4> OwnerReader;
    public static Func<Newtonsoft.Json.Linq.JObject, ProductSettings> KeyReader;
    public static Func<Newtonsoft.Json.Linq.JObject, LicenseData2> PolicyReader;
    public static Func<Newtonsoft.Json.Linq.JObject, LicenseSnapshot> FeatureReader;
  }
}
