/*
 * Holds usage, version and output counts together with a signature string. Static helpers map it
 * to and from a JObject, using the same four ResourceStrings keys in each direction. A copy
 * constructor and a compact string form are also provided.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;


[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<LicenseInfo4>))]
public class LicenseInfo4
{
    public LicenseInfo4() { }

    /// <summary>
    /// Copies all four values and turns a null Sign into an empty string, so a copy made here never
    /// has a null Sign; a null src throws NullReferenceException.
    /// </summary>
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


    /// <summary>
    /// Empty in this class; because it is virtual, a derived type may override it.
    /// </summary>
    public virtual void DropSign()   { }
    /// <summary>
    /// Formats as {Usage, Version, EOutput: Sign}, for example {3, 2, 0: abc}, with a null Sign
    /// shown as empty.
    /// </summary>
    override public string ToString() => 
        $"{{{this.Usage}, {this.Version}, {this.EOutput}: {this.Sign ?? ""}}}";

    static public void ToJson(LicenseInfo4 src, JObject jDest)
    {
        jDest[ResourceStrings.GetString(14471)] = src.Usage;
        jDest[ResourceStrings.GetString(14479)] = src.Version;
        jDest[ResourceStrings.GetString(14473)] = src.EOutput;
        jDest[ResourceStrings.GetString(9936)] = src.Sign;
    }
    static public LicenseInfo4 FromJson(JObject jSrc)
    {
        return new LicenseInfo4()
        {
            Usage = JsonMapper.GetValue<int>(jSrc, ResourceStrings.GetString(14471)),
            Version = JsonMapper.GetValue<int>(jSrc, ResourceStrings.GetString(14479)),
            EOutput = JsonMapper.GetValue<int>(jSrc, ResourceStrings.GetString(14473)),
            Sign = JsonMapper.GetValue<string>(jSrc, ResourceStrings.GetString(9936))
        };
    }
    /// <summary>
    /// Takes Sign exactly as GetValue returns it, without the copy constructor's null-to-empty
    /// step.
    /// </summary>
    static public void PopulateFrom(LicenseInfo4 dest, JObject jSrc)
    {
        dest.Usage = JsonMapper.GetValue<int>(jSrc, ResourceStrings.GetString(14471));
        dest.Version = JsonMapper.GetValue<int>(jSrc, ResourceStrings.GetString(14479));
        dest.EOutput = JsonMapper.GetValue<int>(jSrc, ResourceStrings.GetString(14473));
        dest.Sign = JsonMapper.GetValue<string>(jSrc, ResourceStrings.GetString(9936));
    }
}
