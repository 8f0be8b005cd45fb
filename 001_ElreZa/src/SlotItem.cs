using PellaRix;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;

/// <summary>
/// Class <c>SlotItem</c> of Entitlement Info stored in the entitlement file folder.
/// </summary>
[JsonObject(MemberSerialization.OptOut)]
[JsonConverter(typeof(MappedConverter<SlotItem>))]
public class SlotItem : IDisposable, IRecord
{
    private string label;
    private int row;
    private int column;
    private Bin bin;
    private string code;
    private string note;
    private string tag;
    private uint size;
    private FileStream stream;

    [JsonProperty("a")]
    public string Label { get => label; set => label = value; }

    [JsonProperty("b")]
    public int Row { get => row; set => row = value; }

    [JsonProperty("c")]
    public int Column { get => column; set => column = value; }

    [JsonProperty("d")]
    public Bin Bin { get => bin; set => bin = value; }

    [JsonProperty("e")]
    public string Code { get => code; set => code = value; }

    [JsonProperty("f")]
    public string Note { get => this.note; set => this.note = value; }

    [JsonProperty("g")]
    public string Tag { get => this.tag; set => this.tag = value; }

    [JsonProperty("h")]
    public uint Size { get => this.size; set => this.size = value; }

    [JsonIgnore]
    public FileStream Stream { get => this.stream; set => this.stream = value; }

    public void Dispose()
    {
        this.Stream?.Dispose();
    }

    /// <summary>
    /// Creates a json object from given object.
    /// </summary>
    /// <param name="item">given input object</param>
    /// <param name="json">given json object</param>
    public static void WriteTo(SlotItem item, JObject json)
    {
        json[ResourceStrings.GetString(4177)] = item.Label;
        json[ResourceStrings.GetString(4158)] = item.Row;
        json[ResourceStrings.GetString(4103)] = item.Column;
        json[ResourceStrings.GetString(1613)] = (int)item.Bin;
        json[ResourceStrings.GetString(1609)] = item.Code;
        json[ResourceStrings.GetString(1589)] = item.Note;
        json[ResourceStrings.GetString(1591)] = item.Tag;
        json[ResourceStrings.GetString(1587)] = item.Size;
    }

    /// <summary>
    /// Creates a new instance of this class from a given json object.
    /// </summary>
    /// <param name="json">given json object.</param>
    /// <returns> the converted instance from the given input </returns>
    public static SlotItem Parse(JObject json)
    {
        return new SlotItem()
        {
            Label = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(1593)),
            Row = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(1548)),
            Column = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(1544)),
            Bin = JsonMapper.GetValue<Bin>(json, ResourceStrings.GetString(1546)),
            Code = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(1780)),
            Note = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(1399)),
            Tag = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(1337)),
            Size = JsonMapper.GetValue<uint>(json, ResourceStrings.GetString(1281))
        };
    }

    /// <summary>
    /// Updates a new instance vlaue from a given json object.
    /// </summary>
    /// <param name="item">given instance of this class</param>
    /// <param name="json">given json object</param>
    public static void Populate(SlotItem item, JObject json)
    {
        item.Label = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(4053));
        item.Row = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(4044));
        item.Column = JsonMapper.GetValue<int>(json, ResourceStrings.GetString(3987));
        item.Bin = JsonMapper.GetValue<Bin>(json, ResourceStrings.GetString(3651));
        item.Code = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(3637));
        item.Note = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(3522));
        item.Tag = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(3534));
        item.Size = JsonMapper.GetValue<uint>(json, ResourceStrings.GetString(3503));
    }
}

/// <summary>
/// Who made a lease file: an old client (formats 100 to 102 and older) or this server (format 200)
/// </summary>
public enum Bin
{
    Legacy = 0,
    Current = 1,
}
