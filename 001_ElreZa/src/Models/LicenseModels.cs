/*
 * Defines three nested license models (a bundle holding resources, each resource holding
 * activation records) that convert to and from Newtonsoft JSON in two ways. Attributes give each
 * property a one-letter wire name for attribute-driven serialization. Static ToJson, FromJson and
 * PopulateFrom methods instead read and write a JObject by hand, using keys fetched from
 * ResourceStrings by number. Each parent delegates its child collection to the child type's static
 * methods through JsonMapper: LicenseBundle calls LicenseResource4, which calls ActivationInfo2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PellaRix;

/// <summary>
/// OptIn means Newtonsoft's attribute-driven path serializes only members marked JsonProperty. The
/// letters a to k are the wire names, so renaming a property in C# leaves the JSON unchanged, but
/// changing a letter breaks existing data.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<LicenseBundle>))]
public class LicenseBundle {
    public LicenseBundle() {
    }

    /// <summary>
    /// Newtonsoft uses this constructor when it builds the object itself. The parameter binds to
    /// wire name "b", so Resources is set at construction and the other properties are set
    /// afterwards through their setters.
    /// </summary>
    [JsonConstructor]
    public LicenseBundle([JsonProperty("b")] IEnumerable<LicenseResource4> resources) {
        Resources = resources;
    }

    [JsonProperty("a")]
    public PellaRix.LicenseResourceType ResourceType { get; set; }

    [JsonProperty("b")]
    public IEnumerable<LicenseResource4> Resources { get; set; }

    [JsonProperty("c")]
    public int Count { get; set; }

    [JsonProperty("d")]
    public int[] FeatureIds { get; set; }

    [JsonProperty("e")]
    public int[] ModuleIds { get; set; }

    [JsonProperty("j")]
    public int[] ProductIds { get; set; }

    [JsonProperty("k")]
    public int Revision { get; set; }

    [JsonProperty("f")]
    public GracePeriodState Policy { get; set; }

    [JsonProperty("g")]
    public int MaxSeats { get; set; }

    [JsonProperty("h")]
    public int MaxUsers { get; set; }

    [JsonProperty("i")]
    public bool IsTrial { get; set; }

    /// <summary>
    /// Writes all eleven properties into the caller's JObject and overwrites any keys already
    /// there. The keys come from ResourceStrings lookups, not from the attribute letters. Enum
    /// values are cast to int, so they are written as JSON numbers rather than names.
    /// </summary>
    public static void ToJson(LicenseBundle bundle, JObject json) {
        json[ResourceStrings.GetString(15333)] = (int)bundle.ResourceType;
        // ToArray enumerates a lazy Resources sequence exactly once at this point. A null
        // Resources passes null through to JsonMapper.ToJsonArray.
        json[ResourceStrings.GetString(15335)] = JsonMapper.ToJsonArray<LicenseResource4>(bundle.Resources?.ToArray(), LicenseResource4.ToJson);
        json[ResourceStrings.GetString(14546)] = bundle.Count;
        // A null array is still written, as a key holding JSON null, rather than being left out. A
        // non-null array is copied element by element into a new JArray.
        json[ResourceStrings.GetString(14556)] = bundle.FeatureIds != null ? new JArray(bundle.FeatureIds) : null;
        json[ResourceStrings.GetString(14552)] = bundle.ModuleIds != null ? new JArray(bundle.ModuleIds) : null;
        json[ResourceStrings.GetString(14521)] = bundle.ProductIds != null ? new JArray(bundle.ProductIds) : null;
        json[ResourceStrings.GetString(14480)] = bundle.Revision;
        json[ResourceStrings.GetString(14492)] = (int)bundle.Policy;
        json[ResourceStrings.GetString(14489)] = bundle.MaxSeats;
        json[ResourceStrings.GetString(14469)] = bundle.MaxUsers;
        json[ResourceStrings.GetString(14465)] = bundle.IsTrial;
    }

    /// <summary>
    /// The resource list is read first because the JsonConstructor overload needs it. The object
    /// initializer then fills the remaining ten properties, each through JsonMapper.GetValue with
    /// the property's own type.
    /// </summary>
    public static LicenseBundle FromJson(JObject json) {
        return new LicenseBundle(JsonMapper.GetList<LicenseResource4>(json, ResourceStrings.GetString(9845), LicenseResource4.FromJson)) {
            ResourceType = JsonMapper.GetValue<PellaRix.LicenseResourceType>(json, ResourceStrings.GetString(9841)),
            Count = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(9813)),
            FeatureIds = JsonMapper.GetValue<int[]>(json, ResourceStrings.GetString(9815)),
            ModuleIds = JsonMapper.GetValue<int[]>(json, ResourceStrings.GetString(9809)),
            ProductIds = JsonMapper.GetValue<int[]>(json, ResourceStrings.GetString(9811)),
            Revision = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(9780)),
            Policy = JsonMapper.GetValue<GracePeriodState>(json, ResourceStrings.GetString(9782)),
            MaxSeats = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(9938)),
            MaxUsers = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(9948)),
            IsTrial = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(9944))
        };
    }

    /// <summary>
    /// Overwrites every property of an existing instance in place, so callers that hold a reference
    /// to the bundle see the new values. Resources is replaced by a freshly built list, not merged
    /// with the old one.
    /// </summary>
    public static void PopulateFrom(LicenseBundle bundle, JObject json) {
        bundle.ResourceType = JsonMapper.GetValue<PellaRix.LicenseResourceType>(json, ResourceStrings.GetString(9892));
        bundle.Resources = JsonMapper.GetList<LicenseResource4>(json, ResourceStrings.GetString(9876), LicenseResource4.FromJson);
        bundle.Count = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(9584));
        bundle.FeatureIds = JsonMapper.GetValue<int[]>(json, ResourceStrings.GetString(9586));
        bundle.ModuleIds = JsonMapper.GetValue<int[]>(json, ResourceStrings.GetString(9596));
        bundle.ProductIds = JsonMapper.GetValue<int[]>(json, ResourceStrings.GetString(9598));
        bundle.Revision = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(9594));
        bundle.Policy = JsonMapper.GetValue<GracePeriodState>(json, ResourceStrings.GetString(9565));
        bundle.MaxSeats = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(9549));
        bundle.MaxUsers = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(9521));
        bundle.IsTrial = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(9523));
    }
}

/// <summary>
/// One activation record, stored in LicenseResource4.Activations. Unlike the other two types, it
/// has no JsonConstructor, so it is built through the parameterless constructor and its setters.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<ActivationInfo2>))]
public class ActivationInfo2
{
    public ActivationInfo2() {
    }

    /// <summary>
    /// Copies three strings from product: ProductCode from Name, ProductName from Version, and
    /// ProductVersion from Edition. product is dereferenced with no null check. The issued time is
    /// stored as the int that LicenseNative.ToUnixTime returns.
    /// </summary>
    public ActivationInfo2(ProductInfo product, string machineId, string userName, DateTime issued) {
        ProductCode = product.Name;
        ProductName = product.Version;
        ProductVersion = product.Edition;
        MachineId = machineId;
        UserName = userName;
        IssuedDays = LicenseNative.ToUnixTime(issued);
    }

    [JsonProperty("a")]
    public string ProductCode { get; set; }

    [JsonProperty("b")]
    public string ProductName { get; set; }

    [JsonProperty("c")]
    public string ProductVersion { get; set; }

    [JsonProperty("d")]
    public string MachineId { get; set; }

    [JsonProperty("e")]
    public string UserName { get; set; }

    [JsonProperty("f")]
    public int IssuedDays { get; set; }

    /// <summary>
    /// Writes the six fields under keys looked up in ResourceStrings. A null string is written as a
    /// key holding JSON null.
    /// </summary>
    public static void ToJson(ActivationInfo2 info, JObject json) {
        json[ResourceStrings.GetString(14929)] = info.ProductCode;
        json[ResourceStrings.GetString(14931)] = info.ProductName;
        json[ResourceStrings.GetString(14941)] = info.ProductVersion;
        json[ResourceStrings.GetString(14943)] = info.MachineId;
        json[ResourceStrings.GetString(14937)] = info.UserName;
        json[ResourceStrings.GetString(14939)] = info.IssuedDays;
    }

    public static ActivationInfo2 FromJson(JObject json) {
        return new ActivationInfo2 {
            ProductCode = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(14917)),
            ProductName = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(14919)),
            ProductVersion = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(15042)),
            MachineId = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(15036)),
            UserName = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(15032)),
            IssuedDays = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(10630))
        };
    }

    /// <summary>
    /// Overwrites all six fields from json, whether or not a key is present; what
    /// JsonMapper.GetValue returns for a missing key decides the resulting value.
    /// </summary>
    public static void PopulateFrom(ActivationInfo2 info, JObject json) {
        info.ProductCode = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10626));
        info.ProductName = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10352));
        info.ProductVersion = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(24550));
        info.MachineId = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(24552));
        info.UserName = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(24530));
        info.IssuedDays = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(24500));
    }
}

/// <summary>
/// Element type of LicenseBundle.Resources. Each instance carries its own list of activations under
/// wire name "e", and no property uses the letter "d".
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<LicenseResource4>))]
public class LicenseResource4 {
    public LicenseResource4() {
    }

    /// <summary>
    /// Binds the activations list from wire name "e" at construction, the same way the bundle
    /// constructor binds "b".
    /// </summary>
    [JsonConstructor]
    public LicenseResource4([JsonProperty("e")] IEnumerable<ActivationInfo2> activations) {
        Activations = activations;
    }

    [JsonProperty("a")]
    public PellaRix.LicenseResourceType ResourceType { get; set; }

    [JsonProperty("b")]
    public string Name { get; set; }

    [JsonProperty("c")]
    public string Description { get; set; }

    [JsonProperty("f")]
    public bool IsEnabled { get; set; }

    [JsonProperty("g")]
    public bool IsHidden { get; set; }

    [JsonProperty("e")]
    public IEnumerable<ActivationInfo2> Activations { get; set; }

    /// <summary>
    /// Activations are serialized element by element through ActivationInfo2.ToJson, which
    /// completes the bundle-to-resource-to-activation chain. A null Activations reaches ToJsonArray
    /// as null.
    /// </summary>
    public static void ToJson(LicenseResource4 resource, JObject json) {
        json[ResourceStrings.GetString(15026)] = (int)resource.ResourceType;
        json[ResourceStrings.GetString(15038)] = resource.Name;
        json[ResourceStrings.GetString(14697)] = resource.Description;
        json[ResourceStrings.GetString(14699)] = resource.IsEnabled;
        json[ResourceStrings.GetString(14677)] = resource.IsHidden;
        json[ResourceStrings.GetString(14679)] = JsonMapper.ToJsonArray<ActivationInfo2>(resource.Activations?.ToArray(), ActivationInfo2.ToJson);
    }

    /// <summary>
    /// Builds the activation list through ActivationInfo2.FromJson for the constructor, then sets
    /// the five scalar properties.
    /// </summary>
    public static LicenseResource4 FromJson(JObject json) {
        return new LicenseResource4(JsonMapper.GetList<ActivationInfo2>(json, ResourceStrings.GetString(14675), ActivationInfo2.FromJson)) {
            ResourceType = JsonMapper.GetValue<PellaRix.LicenseResourceType>(json, ResourceStrings.GetString(14680)),
            Name = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(14682)),
            Description = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(14660)),
            IsEnabled = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(14662)),
            IsHidden = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(14656))
        };
    }

    /// <summary>
    /// Assigns Activations last, replacing the whole list. The scalar properties are set before it,
    /// as with the other PopulateFrom methods.
    /// </summary>
    public static void PopulateFrom(LicenseResource4 resource, JObject json) {
        resource.ResourceType = JsonMapper.GetValue<PellaRix.LicenseResourceType>(json, ResourceStrings.GetString(14658));
        resource.Name = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(14668));
        resource.Description = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(14670));
        resource.IsEnabled = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(10182));
        resource.IsHidden = JsonMapper.GetValue<bool>(json, ResourceStrings.GetString(10157));
        resource.Activations = JsonMapper.GetList<ActivationInfo2>(json, ResourceStrings.GetString(10127), ActivationInfo2.FromJson);
    }
}
