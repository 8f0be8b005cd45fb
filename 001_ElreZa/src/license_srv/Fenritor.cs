/*
 * Holds one license record as nineteen typed properties and maps them to and from a Newtonsoft
 * JObject whose keys are the single letters "a" through "s". ToJson writes every property into a
 * caller-supplied JObject, FromJson builds a fresh instance from one, and PopulateFrom overwrites
 * an existing instance in place; all three rely on the same letter-to-property table. Each
 * property simply reads and writes its own private backing field, so the object holds no derived
 * state. The file also declares a set of negative integer error constants.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// With OptIn, only members tagged JsonProperty take part in serialization, so the private backing
/// fields never appear in JSON on their own; the converter attribute routes this type through
/// MappedConverter.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<LicenseData2>))]
public class LicenseData2 : ActivationRecord
{
    /// <summary>
    /// Backing fields: each one is read and written by exactly one property below, matched by
    /// position rather than by name.
    /// </summary>
    private int delta_share_equip_holder;
    private int delta_share_participant;
    private int delta_share_participants_assigned;
    private int delta_max_concurrent_agent;
    private int delta_max_concurrent_broadcast;
    private int delta_cluster;
    private int delta_pport;
    private int[] delta_intari;
    private int delta_holder2agent;
    private int delta_holder2part;
    private string delta_key;
    private string delta_key_option;
    private JaldeVik.KeyStatus delta_status;
    private TimeSpan delta_expiration_date;
    private DateTime delta_lastUpdate;
    private bool delta_master;
    private JaldeVik.KeyType delta_keyType;
    private string delta_status_report;
    private int delta_port;

    /// <summary>
    /// The letter keys run "a" to "s" in declaration order, and the same letters are repeated by
    /// hand in ToJson, FromJson and PopulateFrom; renaming or adding a key means changing all four
    /// places or a round trip will lose that value.
    /// </summary>
    [JsonProperty("a")]
    public int LicenseId { get => delta_share_equip_holder; set => delta_share_equip_holder = value; }
    [JsonProperty("b")]
    public int ProductId { get => delta_share_participant; set => delta_share_participant = value; }
    [JsonProperty("c")]
    public int CustomerId { get => delta_share_participants_assigned; set => delta_share_participants_assigned = value; }
    [JsonProperty("d")]
    public int MaxUsers { get => delta_max_concurrent_agent; set => delta_max_concurrent_agent = value; }
    [JsonProperty("e")]
    public override int MaxDevices { get => delta_max_concurrent_broadcast; set => delta_max_concurrent_broadcast = value; }
    [JsonProperty("f")]
    public int Edition { get => delta_cluster; set => delta_cluster = value; }
    [JsonProperty("g")]
    public int Level { get => delta_pport; set => delta_pport = value; }
    [JsonProperty("h")]
    public override int[] Features { get => delta_intari; set => delta_intari = value; }
    [JsonProperty("i")]
    public override int Flags { get => delta_holder2agent; set => delta_holder2agent = value; }
    [JsonProperty("j")]
    public int Revision { get => delta_holder2part; set => delta_holder2part = value; }
    [JsonProperty("k")]
    public override string Owner { get => delta_key; set => delta_key = value; }
    [JsonProperty("l")]
    public string Email { get => delta_key_option; set => delta_key_option = value; }
    [JsonProperty("m")]
    public override JaldeVik.KeyStatus Status { get => delta_status; set => delta_status = value; }
    [JsonProperty("n")]
    public TimeSpan Duration { get => delta_expiration_date; set => delta_expiration_date = value; }
    [JsonProperty("o")]
    public DateTime IssuedAt { get => delta_lastUpdate; set => delta_lastUpdate = value; }
    [JsonProperty("p")]
    public override bool IsTrial { get => delta_master; set => delta_master = value; }
    [JsonProperty("q")]
    public JaldeVik.KeyType KeyType { get => delta_keyType; set => delta_keyType = value; }
    [JsonProperty("r")]
    public string Signature { get => delta_status_report; set => delta_status_report = value; }
    [JsonProperty("s")]
    public int Seats { get => delta_port; set => delta_port = value; }

    public virtual void Reset()
    {
    }

    /// <summary>
    /// Only the three ids, MaxUsers and Owner appear in the text; the other fourteen properties are
    /// left out.
    /// </summary>
    public override string ToString()
    {
        return $"Equipments: {LicenseId}/{ProductId}/{CustomerId}, agent on broadcast port: {MaxUsers}, key: {Owner}";
    }

    /// <summary>
    /// Writes into the given object rather than returning a new one, so existing keys with these
    /// letters are replaced and any other keys stay.
    /// </summary>
    public static void ToJson(LicenseData2 obj, Newtonsoft.Json.Linq.JObject jo)
    {
        jo["a"] = obj.LicenseId;
        jo["b"] = obj.ProductId;
        jo["c"] = obj.CustomerId;
        jo["d"] = obj.MaxUsers;
        jo["e"] = obj.MaxDevices;
        jo["f"] = obj.Edition;
        jo["g"] = obj.Level;
        // Features is copied into a new JArray; when it is null the key is still written, holding
        // a JSON null.
        jo["h"] = obj.Features != null ? new Newtonsoft.Json.Linq.JArray(obj.Features.ToArray()) : null;
        jo["i"] = obj.Flags;
        jo["j"] = obj.Revision;
        jo["k"] = obj.Owner;
        jo["l"] = obj.Email;
        // Enums are stored as their numeric values, not their names; FromJson reads the number
        // back through GetValue with the enum type.
        jo["m"] = (int)obj.Status;
        jo["n"] = obj.Duration;
        jo["o"] = obj.IssuedAt;
        jo["p"] = obj.IsTrial;
        jo["q"] = (int)obj.KeyType;
        jo["r"] = obj.Signature;
        jo["s"] = obj.Seats;
    }

    /// <summary>
    /// Every property is set from its key through JsonMapper.GetValue in one object initializer, so
    /// the result depends on how GetValue treats absent or mistyped keys.
    /// </summary>
    public static LicenseData2 FromJson(Newtonsoft.Json.Linq.JObject jo)
    {
        return new LicenseData2
        {
            LicenseId = JsonMapper.GetValue<int>(jo, "a"),
            ProductId = JsonMapper.GetValue<int>(jo, "b"),
            CustomerId = JsonMapper.GetValue<int>(jo, "c"),
            MaxUsers = JsonMapper.GetValue<int>(jo, "d"),
            MaxDevices = JsonMapper.GetValue<int>(jo, "e"),
            Edition = JsonMapper.GetValue<int>(jo, "f"),
            Level = JsonMapper.GetValue<int>(jo, "g"),
            Features = JsonMapper.GetValue<int[]>(jo, "h"),
            Flags = JsonMapper.GetValue<int>(jo, "i"),
            Revision = JsonMapper.GetValue<int>(jo, "j"),
            Owner = JsonMapper.GetValue<string>(jo, "k"),
            Email = JsonMapper.GetValue<string>(jo, "l"),
            Status = JsonMapper.GetValue<JaldeVik.KeyStatus>(jo, "m"),
            Duration = JsonMapper.GetValue<TimeSpan>(jo, "n"),
            IssuedAt = JsonMapper.GetValue<DateTime>(jo, "o"),
            IsTrial = JsonMapper.GetValue<bool>(jo, "p"),
            KeyType = JsonMapper.GetValue<JaldeVik.KeyType>(jo, "q"),
            Signature = JsonMapper.GetValue<string>(jo, "r"),
            Seats = JsonMapper.GetValue<int>(jo, "s")
        };
    }

    /// <summary>
    /// Same key table as FromJson, but it assigns onto an existing instance, so anything on obj
    /// outside these nineteen properties keeps its current value.
    /// </summary>
    public static void PopulateFrom(LicenseData2 obj, Newtonsoft.Json.Linq.JObject jo)
    {
        obj.LicenseId = JsonMapper.GetValue<int>(jo, "a");
        obj.ProductId = JsonMapper.GetValue<int>(jo, "b");
        obj.CustomerId = JsonMapper.GetValue<int>(jo, "c");
        obj.MaxUsers = JsonMapper.GetValue<int>(jo, "d");
        obj.MaxDevices = JsonMapper.GetValue<int>(jo, "e");
        obj.Edition = JsonMapper.GetValue<int>(jo, "f");
        obj.Level = JsonMapper.GetValue<int>(jo, "g");
        obj.Features = JsonMapper.GetValue<int[]>(jo, "h");
        obj.Flags = JsonMapper.GetValue<int>(jo, "i");
        obj.Revision = JsonMapper.GetValue<int>(jo, "j");
        obj.Owner = JsonMapper.GetValue<string>(jo, "k");
        obj.Email = JsonMapper.GetValue<string>(jo, "l");
        obj.Status = JsonMapper.GetValue<JaldeVik.KeyStatus>(jo, "m");
        obj.Duration = JsonMapper.GetValue<TimeSpan>(jo, "n");
        obj.IssuedAt = JsonMapper.GetValue<DateTime>(jo, "o");
        obj.IsTrial = JsonMapper.GetValue<bool>(jo, "p");
        obj.KeyType = JsonMapper.GetValue<JaldeVik.KeyType>(jo, "q");
        obj.Signature = JsonMapper.GetValue<string>(jo, "r");
        obj.Seats = JsonMapper.GetValue<int>(jo, "s");
    }
}

/// <summary>
/// Seven integer constants numbered downward from -1 to -7, one per name.
/// </summary>
public class ErrorCodes
{
    public const int ErrorCode1 = -1;
    public const int ErrorCode2 = -2;
    public const int ErrorCode3 = -3;
    public const int ErrorCode4 = -4;
    public const int ErrorCode5 = -5;
    public const int ErrorCode6 = -6;
    public const int ErrorCode7 = -7;
}
