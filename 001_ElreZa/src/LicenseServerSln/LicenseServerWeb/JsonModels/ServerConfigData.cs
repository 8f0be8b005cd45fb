/*
 * Maps a license record between its Json.NET property form and a hand-built JObject form. The
 * attributes opt each property in under a one-letter name and attach MappedConverter<JsonModel25>
 * as the converter. The static ToJson, FromJson and PopulateFrom methods write or read every
 * property under keys fetched from ResourceStrings. They hand the nested Base list to
 * LicenseInfo3's own ToJson and FromJson.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<JsonModel25>))]
public class JsonModel25
{
    public JsonModel25() { }
    /// <summary>
    /// Json.NET binds the "i" array to parameter a and stores it as Base, so Base is set by
    /// construction and the other opted-in properties are assigned afterwards.
    /// </summary>
    [JsonConstructor]
    public JsonModel25([JsonProperty("i")] IEnumerable<LicenseInfo3> a)
    {
        this.Base = a;
    }

    [JsonProperty("a")]
    public string LicenseID { get; set; }
    [JsonProperty("b")]
    public int Vendor { get; set; }
    [JsonProperty("c")]
    public int Version { get; set; }
    [JsonProperty("d")]
    public LicenseMode Type { get; set; }
    [JsonProperty("e")]
    public DateTime Activation { get; set; }
    [JsonProperty("f")]
    public DateTime Deadline { get; set; }
    [JsonProperty("g")]
    public int Duration { get; set; }
    [JsonProperty("j")]
    public string Sign { get; set; }
    /// <summary>
    /// Filled with LicenseInfo3 items by the constructor, FromJson and PopulateFrom, although the
    /// declared element type is FeatureEntry.
    /// </summary>
    [JsonProperty("i")]
    public IEnumerable<FeatureEntry> Base 
    { 
        get; 
        set; 
    }
    [JsonProperty("k")]
    public bool ServerDynamic { get; set; }
    [JsonProperty("l")]
    public bool IsT1 { get; set; }

    /// <summary>
    /// Writes one JObject entry per property; Type is stored as its int value rather than as enum
    /// text.
    /// </summary>
    public static void ToJson(JsonModel25 src, JObject jDest)
    {
        jDest[ResourceStrings.GetString(14727)] = src.LicenseID;
        jDest[ResourceStrings.GetString(14723)] = src.Vendor;
        jDest[ResourceStrings.GetString(14733)] = src.Version;
        jDest[ResourceStrings.GetString(14735)] = (int)src.Type;
        jDest[ResourceStrings.GetString(14341)] = src.Activation;
        jDest[ResourceStrings.GetString(10298)] = src.Deadline;
        jDest[ResourceStrings.GetString(10455)] = src.Duration;
        jDest[ResourceStrings.GetString(10441)] = src.Sign;
        // Cast<LicenseInfo3> throws InvalidCastException if any Base element is not a
        // LicenseInfo3; a null Base yields null through the ?. operator, and that null is passed
        // on to ToJsonArray.
        jDest[ResourceStrings.GetString(10421)] = JsonMapper.ToJsonArray<LicenseInfo3>(src.Base?.Cast<LicenseInfo3>().ToArray(), LicenseInfo3.ToJson);
        jDest[ResourceStrings.GetString(10399)] = src.ServerDynamic;
        jDest[ResourceStrings.GetString(10375)] = src.IsT1;
    }

    /// <summary>
    /// Reads the list first so it can reach the constructor, then sets the scalar properties in the
    /// object initializer, each read by JsonMapper.GetValue under its ResourceStrings key.
    /// </summary>
    public static JsonModel25 FromJson(JObject jSrc)
    {
        return new JsonModel25(JsonMapper.GetList<LicenseInfo3>(jSrc, ResourceStrings.GetString(10378), LicenseInfo3.FromJson))
        {
            LicenseID = JsonMapper.GetValue<string>(jSrc, ResourceStrings.GetString(22387)),
            Vendor = JsonMapper.GetValue<int>(jSrc, ResourceStrings.GetString(22361)),
            Version = JsonMapper.GetValue<int>(jSrc, ResourceStrings.GetString(22344)),
            Type = JsonMapper.GetValue<LicenseMode>(jSrc, ResourceStrings.GetString(22333)),
            Activation = JsonMapper.GetValue<DateTime>(jSrc, ResourceStrings.GetString(22335)),
            Deadline = JsonMapper.GetValue<DateTime>(jSrc, ResourceStrings.GetString(22102)),
            Duration = JsonMapper.GetValue<int>(jSrc, ResourceStrings.GetString(22096)),
            Sign = JsonMapper.GetValue<string>(jSrc, ResourceStrings.GetString(22098)),
            ServerDynamic = JsonMapper.GetValue<bool>(jSrc, ResourceStrings.GetString(22108)),
            IsT1 = JsonMapper.GetValue<bool>(jSrc, ResourceStrings.GetString(22110))
        };
    }

    /// <summary>
    /// Overwrites every property of an existing instance, including replacing Base with a freshly
    /// read list, so a key absent from jSrc leaves whatever GetValue returns for it rather than the
    /// old value.
    /// </summary>
    public static void PopulateFrom(JsonModel25 dest, JObject jSrc)
    {
        dest.LicenseID = JsonMapper.GetValue<string>(jSrc, ResourceStrings.GetString(22104));
        dest.Vendor = JsonMapper.GetValue<int>(jSrc, ResourceStrings.GetString(22084));
        dest.Version = JsonMapper.GetValue<int>(jSrc, ResourceStrings.GetString(22091));
        dest.Type = JsonMapper.GetValue<LicenseMode>(jSrc, ResourceStrings.GetString(22056));
        dest.Activation = JsonMapper.GetValue<DateTime>(jSrc, ResourceStrings.GetString(22252));
        dest.Deadline = JsonMapper.GetValue<DateTime>(jSrc, ResourceStrings.GetString(22254));
        dest.Duration = JsonMapper.GetValue<int>(jSrc, ResourceStrings.GetString(22248));
        dest.Sign = JsonMapper.GetValue<string>(jSrc, ResourceStrings.GetString(22250));
        dest.Base = JsonMapper.GetList<LicenseInfo3>(jSrc, ResourceStrings.GetString(22230), LicenseInfo3.FromJson);
        dest.ServerDynamic = JsonMapper.GetValue<bool>(jSrc, ResourceStrings.GetString(21989));
        dest.IsT1 = JsonMapper.GetValue<bool>(jSrc, ResourceStrings.GetString(21991));
    }
}
