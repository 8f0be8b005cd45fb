/*
 * Carries a ProductInfo scope and a settings string. Static helpers convert it to and from a
 * JObject, delegating the scope to ProductInfo.Serialize and ProductInfo.Deserialize, with keys
 * taken from ResourceStrings lookups.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<JsonModel24>))]
public class JsonModel24   
{
    private ProductInfo _Scope;
    private string _Settings;

    public JsonModel24() { }
    /// <summary>
    /// Json.NET binds the "a" value to this parameter, so Scope is set by construction and Settings
    /// is assigned afterwards.
    /// </summary>
    [JsonConstructor]
    public JsonModel24([JsonProperty("a") ] ProductInfo a)
    {
        this.Scope = a;
    }

    [JsonProperty("a")]
    public ProductInfo Scope 
    {
        get 
        { 
            return this._Scope; 
        }
        set 
        { 
            this._Scope = value; 
        }
    }
    [JsonProperty("b")]
    public string Settings 
    { 
        get 
        { 
            return this._Settings; 
        }
        set 
        { 
            this._Settings = value; 
        }
    }

    public static void ToJson(JsonModel24 src, JObject jDest)
    {
        jDest[ResourceStrings.GetString(14751)] = JsonMapper.ToJsonObject<ProductInfo>(src.Scope, ProductInfo.Serialize);
        jDest[ResourceStrings.GetString(14725)] = src.Settings;
    }

    /// <summary>
    /// Reads Scope first so it can go to the constructor, then sets Settings in the initializer.
    /// </summary>
    public static JsonModel24 FromJson(JObject jSrc)
    {
        return new JsonModel24(JsonMapper.GetObject<ProductInfo>(jSrc, ResourceStrings.GetString(14721), ProductInfo.Deserialize))
        {
            Settings = JsonMapper.GetValue<string>(jSrc, ResourceStrings.GetString(14729))
        };
    }

    /// <summary>
    /// Replaces both properties on an existing instance, whereas FromJson builds a new one.
    /// </summary>
    public static void PopulateFrom(JsonModel24 dest, JObject jSrc)
    {
        dest.Scope = JsonMapper.GetObject<ProductInfo>(jSrc, ResourceStrings.GetString(14453), ProductInfo.Deserialize);
        dest.Settings = JsonMapper.GetValue<string>(jSrc, ResourceStrings.GetString(14413));
    }
}
