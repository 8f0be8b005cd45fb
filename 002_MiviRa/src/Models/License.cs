using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<CacheItem>))]
public class CacheItem
{
    private string _name;
    private int _priority;
    private int _weight;
    private EntryPolicyKind _mode;
    private DateTime _createdAt;
    private DateTime _expiresAt;
    private int _hits;
    private string _tag;
    private IEnumerable<LicenseRecord4> _items;
    private bool _isPermanent;
    private bool _isDisabled;

    public CacheItem() { }

    [JsonConstructor]
    public CacheItem(
        [JsonProperty("i")] IEnumerable<LicenseRecord4> items ) { this.Items = items; }

    [JsonProperty("a")] public string Name { get => this._name; set => this._name = value; }
    [JsonProperty("b")] public int Priority { get => this._priority; set => this._priority = value; }
    [JsonProperty("c")] public int Weight { get => this._weight; set => this._weight = value; }
    [JsonProperty("d")] public EntryPolicyKind Mode { get => this._mode; set => this._mode = value; }
    [JsonProperty("e")] public DateTime CreatedAt { get => this._createdAt; set => this._createdAt = value; }
    [JsonProperty("f")] public DateTime ExpiresAt { get => this._expiresAt; set => this._expiresAt = value; }
    [JsonProperty("g")] public int Hits { get => this._hits; set => this._hits = value; }
    [JsonProperty("j")] public string Tag { get => this._tag; set => this._tag = value; }
    [JsonProperty("i")] public IEnumerable<LicenseRecord4> Items { get => this._items; set => this._items = value; }
    [JsonProperty("k")] public bool IsPermanent { get => this._isPermanent; set => this._isPermanent = value; }
    [JsonProperty("l")] public bool IsDisabled { get => this._isDisabled; set => this._isDisabled = value; }

    public static void ToJson( CacheItem lic, Newtonsoft.Json.Linq.JObject json )
    {
        json["StandardFullKeyBit" ] = lic.Name;
        json["LicenseLevel"       ] = lic.Priority;
        json["SpecialNumber"      ] = lic.Weight;
        json["PackageId"          ] = (int)lic.Mode;
        json["RegistrationDate"   ] = lic.CreatedAt;
        json["ExpirationDate"     ] = lic.ExpiresAt;
        json["NumberOfDays"       ] = lic.Hits;
        json["LicensedTo"         ] = lic.Tag;
        json["SubLicenses"        ] = JsonMapper.ToJsonArray<LicenseRecord4>(lic.Items?.Cast<LicenseRecord4>().ToArray(), LicenseRecord4.ToJson);
        json["IsPermanent"        ] = lic.IsPermanent;
        json["IsDisabled"         ] = lic.IsDisabled;
    }

    public static CacheItem FromJson( Newtonsoft.Json.Linq.JObject json )
    {
        return new CacheItem(JsonMapper.GetList<LicenseRecord4>(json, "SubLicenses", LicenseRecord4.FromJson))
        {
            Name        = JsonMapper.GetValue<string>(json, "StandardFullKeyBit"),
            Priority    = JsonMapper.GetValue<int>(json, "LicenseLevel"),
            Weight      = JsonMapper.GetValue<int>(json, "SpecialNumber"),
            Mode        = JsonMapper.GetValue<EntryPolicyKind>(json, "PackageId"),
            CreatedAt   = JsonMapper.GetValue<DateTime>(json, "RegistrationDate"),
            ExpiresAt   = JsonMapper.GetValue<DateTime>(json, "ExpirationDate"),
            Hits        = JsonMapper.GetValue<int>(json, "NumberOfDays"),
            Tag         = JsonMapper.GetValue<string>(json, "LicensedTo"),
            IsPermanent = JsonMapper.GetValue<bool>(json, "IsPermanent"),
            IsDisabled  = JsonMapper.GetValue<bool>(json, "IsDisabled"),
        };
    }

    public static void FillFromJson( CacheItem self, Newtonsoft.Json.Linq.JObject json )
    {
        self.Name        = JsonMapper.GetValue<string>(json, "StandardFullKeyBit");
        self.Priority    = JsonMapper.GetValue<int>(json, "LicenseLevel");
        self.Weight      = JsonMapper.GetValue<int>(json, "SpecialNumber");
        self.Mode        = JsonMapper.GetValue<EntryPolicyKind>(json, "PackageId");
        self.CreatedAt   = JsonMapper.GetValue<DateTime>(json, "RegistrationDate");
        self.ExpiresAt   = JsonMapper.GetValue<DateTime>(json, "ExpirationDate");
        self.Hits        = JsonMapper.GetValue<int>(json, "NumberOfDays");
        self.Tag         = JsonMapper.GetValue<string>(json, "LicensedTo");
        self.Items       = JsonMapper.GetList<LicenseRecord4>(json, "SubLicenses", LicenseRecord4.FromJson);
        self.IsPermanent = JsonMapper.GetValue<bool>(json, "IsPermanent");
        self.IsDisabled  = JsonMapper.GetValue<bool>(json, "IsDisabled");
    }
}
