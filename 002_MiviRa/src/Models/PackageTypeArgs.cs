using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<VersionInfo>))]
public class VersionInfo
{
    private int _major;
    private int _minor;
    private int _patch;
    private string _label;

    public VersionInfo() { }

    public VersionInfo(VersionInfo p)
    {
        this.Major = p.Major;
        this.Minor = p.Minor;
        this.Patch = p.Patch;
        this.Label = p.Label ?? "";
    }

    [JsonProperty("a")] public int    Major { get => this._major; set => this._major = value; }
    [JsonProperty("b")] public int    Minor { get => this._minor; set => this._minor = value; }
    [JsonProperty("c")] public int    Patch { get => this._patch; set => this._patch = value; }
    [JsonProperty("d")] public string Label { get => this._label; set => this._label = value; }

    public override string ToString() { return $"{this.Major}.{this.Minor}.{this.Patch}{this.Label}"; }

    public static void ToJson( VersionInfo self, Newtonsoft.Json.Linq.JObject json )
    {
        json["MajorVersion"] = self.Major;
        json["MinorVersion"] = self.Minor;
        json["PatchBuild"  ] = self.Patch;
        json["Tag"         ] = self.Label;
    }

    public static VersionInfo FromJson( Newtonsoft.Json.Linq.JObject json )
    {
        return new VersionInfo
        {
            Major = JsonMapper.GetValue<int>(json, "MajorVersion"),
            Minor = JsonMapper.GetValue<int>(json, "MinorVersion"),
            Patch = JsonMapper.GetValue<int>(json, "PatchBuild"),
            Label = JsonMapper.GetValue<string>(json, "Tag"),
        };
    }

    public static void FillFromJson( VersionInfo self, Newtonsoft.Json.Linq.JObject json )
    {
        self.Major = JsonMapper.GetValue<int>(json, "MajorVersion");
        self.Minor = JsonMapper.GetValue<int>(json, "MinorVersion");
        self.Patch = JsonMapper.GetValue<int>(json, "PatchBuild");
        self.Label = JsonMapper.GetValue<string>(json, "Tag");
    }
}
