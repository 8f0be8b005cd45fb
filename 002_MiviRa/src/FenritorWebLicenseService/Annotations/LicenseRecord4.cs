/*
 * Carries a license record of ten values, including a ProductInfo, a VersionInfo and three
 * DateTime stamps, and maps it to and from a JObject. ToJson writes every value, FromJson builds a
 * new record with the two nested objects passed to the constructor and the rest set afterward, and
 * Populate overwrites all ten properties on an existing instance. The nested objects go through
 * their own delegates via JsonMapper, and every key is looked up through StringTable.egc rather
 * than written literally.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<LicenseRecord4>))]
public class LicenseRecord4
{
    private string name;
    private UnitType status;
    private int level;
    private ProductInfo address;
    private VersionInfo path;
    private string owner;
    private string licenseResourceUnitName;
    private DateTime createdAt;
    private DateTime updatedAt;
    private DateTime validUntil;
    public LicenseRecord4()
    {
    }

    /// <summary>
    /// On Json.NET's default path this constructor takes the "e" and "j" values as Address and
    /// Path, and the other eight properties are then set through their setters.
    /// </summary>
    [JsonConstructor]
    public LicenseRecord4([JsonProperty("e")] ProductInfo address, [JsonProperty("j")] VersionInfo path)
    {
        Address = address;
        Path = path;
    }

    [JsonProperty("a")]
    public string Name
    {
        get { return name; }
        set { name = value; }
    }

    [JsonProperty("i")]
    public UnitType Status
    {
        get { return status; }
        set { status = value; }
    }

    [JsonProperty("b")]
    public int Level
    {
        get { return level; }
        set { level = value; }
    }

    [JsonProperty("e")]
    public ProductInfo Address
    {
        get { return address; }
        set { address = value; }
    }

    [JsonProperty("j")]
    public VersionInfo Path
    {
        get { return path; }
        set { path = value; }
    }

    [JsonProperty("f")]
    public string Owner
    {
        get { return owner; }
        set { owner = value; }
    }

    [JsonProperty("g")]
    public string LicenseResourceUnitName
    {
        get { return licenseResourceUnitName; }
        set { licenseResourceUnitName = value; }
    }

    [JsonProperty("c")]
    public DateTime CreatedAt
    {
        get { return createdAt; }
        set { createdAt = value; }
    }

    [JsonProperty("d")]
    public DateTime UpdatedAt
    {
        get { return updatedAt; }
        set { updatedAt = value; }
    }

    [JsonProperty("h")]
    public DateTime ValidUntil
    {
        get { return validUntil; }
        set { validUntil = value; }
    }

    public static void ToJson(LicenseRecord4 record, JObject json)
    {
        json[StringTable.egc(43864)] = record.Name;
        // Status is written as its underlying integer, but FromJson and Populate read it back as
        // UnitType, so stored JSON round-trips only while the numeric values of UnitType members
        // stay the same.
        json[StringTable.egc(42122)] = (int)record.Status;
        json[StringTable.egc(42144)] = record.Level;
        json[StringTable.egc(42995)] = JsonMapper.ToJsonObject(record.Address, ProductInfo.Serialize);
        json[StringTable.egc(42895)] = JsonMapper.ToJsonObject(record.Path, VersionInfo.ToJson);
        json[StringTable.egc(42893)] = record.Owner;
        json[StringTable.egc(42891)] = record.LicenseResourceUnitName;
        // The three timestamps are assigned as DateTime tokens through Json.NET's implicit
        // conversion, not as preformatted strings.
        json[StringTable.egc(42889)] = record.CreatedAt;
        json[StringTable.egc(42903)] = record.UpdatedAt;
        json[StringTable.egc(42901)] = record.ValidUntil;
    }

    public static LicenseRecord4 FromJson(JObject json)
    {
        ProductInfo address = JsonMapper.GetObject<ProductInfo>(json, StringTable.egc(42911), ProductInfo.Deserialize);
        VersionInfo path = JsonMapper.GetObject<VersionInfo>(json, StringTable.egc(42905), VersionInfo.FromJson);
        // The object initializer runs after the constructor, so Address and Path are set first and
        // the other eight properties follow in the order listed.
        return new LicenseRecord4(address, path)
        {
            Name = JsonMapper.GetValue<string>(json, StringTable.egc(42917)),
            Status = JsonMapper.GetValue<UnitType>(json, StringTable.egc(42915)),
            Level = JsonMapper.GetValue<int>(json, StringTable.egc(42913)),
            Owner = JsonMapper.GetValue<string>(json, StringTable.egc(42927)),
            LicenseResourceUnitName = JsonMapper.GetValue<string>(json, StringTable.egc(42925)),
            CreatedAt = JsonMapper.GetValue<DateTime>(json, StringTable.egc(42923)),
            UpdatedAt = JsonMapper.GetValue<DateTime>(json, StringTable.egc(42921)),
            ValidUntil = JsonMapper.GetValue<DateTime>(json, StringTable.egc(42935))
        };
    }

    public static void Populate(LicenseRecord4 record, JObject json)
    {
        // Every property is assigned, Address and Path included, so nothing already on the record
        // survives a call, even when json lacks the matching key.
        record.Name = JsonMapper.GetValue<string>(json, StringTable.egc(42933));
        record.Status = JsonMapper.GetValue<UnitType>(json, StringTable.egc(42841));
        record.Level = JsonMapper.GetValue<int>(json, StringTable.egc(42855));
        record.Address = JsonMapper.GetObject<ProductInfo>(json, StringTable.egc(42853), ProductInfo.Deserialize);
        record.Path = JsonMapper.GetObject<VersionInfo>(json, StringTable.egc(42851), VersionInfo.FromJson);
        record.Owner = JsonMapper.GetValue<string>(json, StringTable.egc(42849));
        record.LicenseResourceUnitName = JsonMapper.GetValue<string>(json, StringTable.egc(42863));
        record.CreatedAt = JsonMapper.GetValue<DateTime>(json, StringTable.egc(42861));
        record.UpdatedAt = JsonMapper.GetValue<DateTime>(json, StringTable.egc(42859));
        record.ValidUntil = JsonMapper.GetValue<DateTime>(json, StringTable.egc(42857));
    }
}
