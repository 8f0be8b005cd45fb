/*
 * Holds optional minimum, maximum and step integers and maps them to and from a JObject: WriteJson
 * writes all three, ReadJson builds a new instance, and FillFrom overwrites an existing one.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(RegisteredJsonConverter<RangeLimits>))]
public class RangeLimits
{
    private int? minimum;
    private int? maximum;
    private int? step;

    public RangeLimits()
    {
    }

    [JsonConstructor]
    public RangeLimits([JsonProperty("a")] int? minimum,
        [JsonProperty("b")] int? maximum,
        [JsonProperty("c")] int? step)
    {
        Minimum = minimum;
        Maximum = maximum;
        Step = step;
    }

    [JsonProperty("a")]
    public int? Minimum
    {
        get { return minimum; }
        set { minimum = value; }
    }

    [JsonProperty("b")]
    public int? Maximum
    {
        get { return maximum; }
        set { maximum = value; }
    }

    [JsonProperty("c")]
    public int? Step
    {
        get { return step; }
        set { step = value; }
    }

    public static void WriteJson(RangeLimits limits, JObject json)
    {
        // A null value still becomes a null JSON token under its key, so all three keys appear in
        // the output.
        json[StringTable.egc(43817)] = limits.Minimum;
        json[StringTable.egc(43825)] = limits.Maximum;
        json[StringTable.egc(43839)] = limits.Step;
    }

    public static RangeLimits ReadJson(JObject json)
    {
        // The three lookups go to the constructor by position as minimum, maximum and step, and
        // are stored as read: nothing orders Minimum against Maximum or checks the sign of Step.
        return new RangeLimits(JsonMapper.GetValueAs<int?>(json, StringTable.egc(43837)), JsonMapper.GetValueAs<int?>(json, StringTable.egc(43835)), JsonMapper.GetValueAs<int?>(json, StringTable.egc(43833)));
    }

    public static void FillFrom(RangeLimits limits, JObject json)
    {
        limits.Minimum = JsonMapper.GetValueAs<int?>(json, StringTable.egc(43719));
        limits.Maximum = JsonMapper.GetValueAs<int?>(json, StringTable.egc(43715));
        limits.Step = JsonMapper.GetValueAs<int?>(json, StringTable.egc(43767));
    }
}
