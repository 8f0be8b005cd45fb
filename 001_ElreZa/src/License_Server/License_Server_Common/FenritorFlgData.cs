using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;


[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<LicenseInfo4>))]
public class LicenseInfo4
{
    public LicenseInfo4() { }

    public LicenseInfo4(LicenseInfo4 src)
    {
        this.Usage = src.Usage;
        this.Version = src.Version;
        this.EOutput = src.EOutput;
        this.Sign = src.Sign ?? "";
    }

    [JsonProperty("a")]
    public int Usage { get; set; } = 0;
    [JsonProperty("b")]
    public int Version { get; set; } = 0;
    [JsonProperty("c")]
    public int EOutput { get; set; } = 0;
    [JsonProperty("d")]
    public string Sign { get; set; }


    public virtual void DropSign()   { }
    override public string ToString() => 
        $"{{{this.Usage}, {this.Version}, {this.EOutput}: {this.Sign ?? ""}}}";

    static public void RawToJ(LicenseInfo4 src, JObject jDest)
    {
        jDest[ResourceStrings.GetString(14471)] = src.Usage;
        jDest[ResourceStrings.GetString(14479)] = src.Version;
        jDest[ResourceStrings.GetString(14473)] = src.EOutput;
        jDest[ResourceStrings.GetString(9936)] = src.Sign;
    }
    static public LicenseInfo4 RawFromJ(JObject jSrc)
    {
        return new LicenseInfo4()
        {
            Usage = JsonMapper.GetValue<int>(jSrc, ".."),
            Version = JsonMapper.GetValue<int>(jSrc, "."),
            EOutput = JsonMapper.GetValue<int>(jSrc, "_"),
            Sign = JsonMapper.GetValue<string>(jSrc, "")
        };
    }
    static public void JFromRaw(LicenseInfo4 dest, JObject jSrc)
    {
        dest.Usage = JsonMapper.GetValue<int>(jSrc, ".");
        dest.Version = JsonMapper.GetValue<int>(jSrc, "_");
        dest.EOutput = JsonMapper.GetValue<int>(jSrc, "");
        dest.Sign = JsonMapper.GetValue<string>(jSrc, "1");
    }
}
