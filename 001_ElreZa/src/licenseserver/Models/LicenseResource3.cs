/*
 * Describes one licensed resource (name, type, owning settings, limits, a quota list, several
 * integer arrays and counters, and a GracePeriodState) and maps it to and from a JObject with
 * hand-written methods. ToJson, FromJson and Populate all key on the C# property names, so they
 * form one format and must stay in step. Owner and Limits are declared with broader types but are
 * written and read only as ProductSettings and LicenseInfo2, and each JsonModel25 in Quotas is
 * handled by that type's own methods. FromJson creates a new instance; Populate refills an
 * existing one.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using PellaRix;

[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<LicenseResource3>))]
public class LicenseResource3
{
    public LicenseResource3()
    {
    }

    /// <summary>
    /// Takes ProductSettings and LicenseInfo2 and stores them in the ILicenseInfo and LicenseBase4
    /// properties. The other thirteen properties are set after construction.
    /// </summary>
    [JsonConstructor]
    public LicenseResource3(
        [JsonProperty("b")] ProductSettings owner,
        [JsonProperty("c")] LicenseInfo2 limits,
        [JsonProperty("d")] IEnumerable<JsonModel25> quotas,
        [JsonProperty("e")] int[] ids) : this()
    {
        Owner = owner;
        Limits = limits;
        Quotas = quotas;
        Ids = ids;
    }

    [JsonProperty("a")]
    public string Name { get; set; }

    [JsonProperty("h")]
    public LicenseResourceType ResourceType { get; set; }

    [JsonProperty("b")]
    public ILicenseInfo Owner { get; set; }

    [JsonProperty("c")]
    public LicenseBase4 Limits { get; set; }

    /// <summary>
    /// Declared as IEnumerable, so it may hold a lazy sequence; ToJson copies it into an array
    /// before writing.
    /// </summary>
    [JsonProperty("d")]
    public IEnumerable<JsonModel25> Quotas { get; set; }

    [JsonProperty("e")]
    public int[] Ids { get; set; }

    [JsonProperty("f")]
    public int[] Categories { get; set; }

    [JsonProperty("i")]
    public bool IsActive { get; set; }

    [JsonProperty("j")]
    public int Priority { get; set; }

    [JsonProperty("k")]
    public int Capacity { get; set; }

    [JsonProperty("l")]
    public int Usage { get; set; }

    [JsonProperty("m")]
    public int Reserved { get; set; }

    [JsonProperty("q")]
    public int[] Flags { get; set; }

    [JsonProperty("r")]
    public int Version { get; set; }

    [JsonProperty("n")]
    public GracePeriodState Level { get; set; }

    [JsonProperty("o")]
    public int Rank { get; set; }

    [JsonProperty("p")]
    public int Weight { get; set; }

    /// <summary>
    /// Writes seventeen keys named after the properties, in declaration order, which differs from
    /// the alphabetical order of the attribute keys.
    /// </summary>
    public static void ToJson(LicenseResource3 obj, JObject jo)
    {
        jo[nameof(obj.Name)] = obj.Name;
        jo[nameof(obj.ResourceType)] = (int)obj.ResourceType;
        // The as-cast yields null for any Owner that is not a ProductSettings, so only that type
        // reaches ProductSettings.SaveToJson. The next line treats Limits and LicenseInfo2 the
        // same way.
        jo[nameof(obj.Owner)] = JsonMapper.ToJsonObject<ProductSettings>(obj.Owner as ProductSettings, ProductSettings.SaveToJson);
        jo[nameof(obj.Limits)] = JsonMapper.ToJsonObject<LicenseInfo2>(obj.Limits as LicenseInfo2, LicenseInfo2.WriteJson);
        // A null Quotas passes through as null; otherwise the sequence is enumerated once here and
        // copied into an array.
        jo[nameof(obj.Quotas)] = JsonMapper.ToJsonArray<JsonModel25>(obj.Quotas?.ToArray(), JsonModel25.ToJson);
        // Each int becomes one element of the JArray, and a null array is written as a null token
        // rather than an empty array. Categories and Flags follow the same rule.
        jo[nameof(obj.Ids)] = obj.Ids != null ? new JArray(obj.Ids.ToArray()) : null;
        jo[nameof(obj.Categories)] = obj.Categories != null ? new JArray(obj.Categories.ToArray()) : null;
        jo[nameof(obj.IsActive)] = obj.IsActive;
        jo[nameof(obj.Priority)] = obj.Priority;
        jo[nameof(obj.Capacity)] = obj.Capacity;
        jo[nameof(obj.Usage)] = obj.Usage;
        jo[nameof(obj.Reserved)] = obj.Reserved;
        jo[nameof(obj.Flags)] = obj.Flags != null ? new JArray(obj.Flags.ToArray()) : null;
        jo[nameof(obj.Version)] = obj.Version;
        // GracePeriodState is written as its integer value, like ResourceType above.
        jo[nameof(obj.Level)] = (int)obj.Level;
        jo[nameof(obj.Rank)] = obj.Rank;
        jo[nameof(obj.Weight)] = obj.Weight;
    }

    public static LicenseResource3 FromJson(JObject jo)
    {
        // The four constructor arguments are decoded first: Owner and Limits through their types'
        // parsers, and Quotas as a list of JsonModel25. The initializer then reads the thirteen
        // remaining keys.
        return new LicenseResource3(
            JsonMapper.GetObject<ProductSettings>(jo, nameof(Owner), ProductSettings.FromJson),
            JsonMapper.GetObject<LicenseInfo2>(jo, nameof(Limits), LicenseInfo2.ParseJson),
            JsonMapper.GetList<JsonModel25>(jo, nameof(Quotas), JsonModel25.FromJson),
            JsonMapper.GetValue<int[]>(jo, nameof(Ids)))
        {
            Name = JsonMapper.GetValue<string>(jo, nameof(Name)),
            ResourceType = JsonMapper.GetValue<LicenseResourceType>(jo, nameof(ResourceType)),
            Categories = JsonMapper.GetValue<int[]>(jo, nameof(Categories)),
            IsActive = JsonMapper.GetValue<bool>(jo, nameof(IsActive)),
            Priority = JsonMapper.GetValue<int>(jo, nameof(Priority)),
            Capacity = JsonMapper.GetValue<int>(jo, nameof(Capacity)),
            Usage = JsonMapper.GetValue<int>(jo, nameof(Usage)),
            Reserved = JsonMapper.GetValue<int>(jo, nameof(Reserved)),
            Flags = JsonMapper.GetValue<int[]>(jo, nameof(Flags)),
            Version = JsonMapper.GetValue<int>(jo, nameof(Version)),
            Level = JsonMapper.GetValue<GracePeriodState>(jo, nameof(Level)),
            Rank = JsonMapper.GetValue<int>(jo, nameof(Rank)),
            Weight = JsonMapper.GetValue<int>(jo, nameof(Weight)),
        };
    }

    /// <summary>
    /// Assigns all seventeen properties on the existing instance, replacing Owner, Limits and
    /// Quotas with newly decoded objects rather than merging into the old ones.
    /// </summary>
    public static void Populate(LicenseResource3 obj, JObject jo)
    {
        obj.Name = JsonMapper.GetValue<string>(jo, nameof(Name));
        obj.ResourceType = JsonMapper.GetValue<LicenseResourceType>(jo, nameof(ResourceType));
        obj.Owner = JsonMapper.GetObject<ProductSettings>(jo, nameof(Owner), ProductSettings.FromJson);
        obj.Limits = JsonMapper.GetObject<LicenseInfo2>(jo, nameof(Limits), LicenseInfo2.ParseJson);
        obj.Quotas = JsonMapper.GetList<JsonModel25>(jo, nameof(Quotas), JsonModel25.FromJson);
        obj.Ids = JsonMapper.GetValue<int[]>(jo, nameof(Ids));
        obj.Categories = JsonMapper.GetValue<int[]>(jo, nameof(Categories));
        obj.IsActive = JsonMapper.GetValue<bool>(jo, nameof(IsActive));
        obj.Priority = JsonMapper.GetValue<int>(jo, nameof(Priority));
        obj.Capacity = JsonMapper.GetValue<int>(jo, nameof(Capacity));
        obj.Usage = JsonMapper.GetValue<int>(jo, nameof(Usage));
        obj.Reserved = JsonMapper.GetValue<int>(jo, nameof(Reserved));
        obj.Flags = JsonMapper.GetValue<int[]>(jo, nameof(Flags));
        obj.Version = JsonMapper.GetValue<int>(jo, nameof(Version));
        obj.Level = JsonMapper.GetValue<GracePeriodState>(jo, nameof(Level));
        obj.Rank = JsonMapper.GetValue<int>(jo, nameof(Rank));
        obj.Weight = JsonMapper.GetValue<int>(jo, nameof(Weight));
    }
}
