/*
 * Holds three nullable integers (minimum seats, maximum seats and grace days) and maps them to and
 * from a JObject under their property names, so an unset limit can be told apart from zero.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<QuotaLimits>))]
public class QuotaLimits
{
    public QuotaLimits()
    {
    }

    /// <summary>
    /// All three properties come through this constructor, so FromJson needs no object initializer.
    /// </summary>
    [JsonConstructor]
    public QuotaLimits(
        [JsonProperty("a")] int? minSeats,
        [JsonProperty("b")] int? maxSeats,
        [JsonProperty("c")] int? graceDays) : this()
    {
        MinSeats = minSeats;
        MaxSeats = maxSeats;
        GraceDays = graceDays;
    }

    [JsonProperty("a")]
    public int? MinSeats { get; set; }

    [JsonProperty("b")]
    public int? MaxSeats { get; set; }

    [JsonProperty("c")]
    public int? GraceDays { get; set; }

    public static void ToJson(QuotaLimits obj, JObject jo)
    {
        // A null value is stored as a JSON null token, so the key is present even when the limit
        // is unset.
        jo[nameof(obj.MinSeats)] = obj.MinSeats;
        jo[nameof(obj.MaxSeats)] = obj.MaxSeats;
        jo[nameof(obj.GraceDays)] = obj.GraceDays;
    }

    public static QuotaLimits FromJson(JObject jo)
    {
        return new QuotaLimits(
            JsonMapper.GetValue<int?>(jo, nameof(MinSeats)),
            JsonMapper.GetValue<int?>(jo, nameof(MaxSeats)),
            JsonMapper.GetValue<int?>(jo, nameof(GraceDays)));
    }

    /// <summary>
    /// Overwrites all three values on the existing instance with what is read from the JObject.
    /// </summary>
    public static void Populate(QuotaLimits obj, JObject jo)
    {
        obj.MinSeats = JsonMapper.GetValue<int?>(jo, nameof(MinSeats));
        obj.MaxSeats = JsonMapper.GetValue<int?>(jo, nameof(MaxSeats));
        obj.GraceDays = JsonMapper.GetValue<int?>(jo, nameof(GraceDays));
    }
}
