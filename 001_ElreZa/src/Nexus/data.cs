/*
 * ProductSettings carries thirty-one optional string values and moves them between three forms: a
 * DataRow, a Newtonsoft JObject, and the attribute-driven JSON form declared on the properties.
 * FromDataRow reads each value by column name through getNullableValue, which turns an absent
 * column or a database null into null. SaveToJson writes the values into a JObject the caller
 * supplies. FromJson builds a fresh instance and LoadFromJson overwrites an existing one, both
 * reading through JsonMapper.GetValue. Every column and key name in these static methods comes
 * from ResourceStrings by index, so none of them appears literally in this file.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// With OptIn, only members that carry JsonProperty take part in attribute-based serialization, so
/// a property added without the attribute is left out. The class-level JsonConverter attribute
/// makes Newtonsoft use MappedConverter&lt;ProductSettings&gt; for this type.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
[JsonConverter(typeof(MappedConverter<ProductSettings>))]
public class ProductSettings : ILicenseInfo
{
    #region Properties

    /// <summary>
    /// The attribute names run from a through z for Setting01 to Setting26, then a1 through e1 for
    /// Setting27 to Setting31. The static methods below never read these names; they use
    /// ResourceStrings keys, so renaming in one scheme leaves the other unchanged.
    /// </summary>
    [JsonProperty(PropertyName = "a")]
    public string Setting01 { get; set; }

    [JsonProperty(PropertyName = "b")]
    public string Setting02 { get; set; }

    [JsonProperty(PropertyName = "c")]
    public string Setting03 { get; set; }

    [JsonProperty(PropertyName = "d")]
    public string Setting04 { get; set; }

    [JsonProperty(PropertyName = "e")]
    public string Setting05 { get; set; }

    [JsonProperty(PropertyName = "f")]
    public string Setting06 { get; set; }
    [JsonProperty(PropertyName = "g")]
    public string Setting07 { get; set; }
    [JsonProperty(PropertyName = "h")]
    public string Setting08 { get; set; }
    [JsonProperty(PropertyName = "i")]
    public string Setting09 { get; set; }
    [JsonProperty(PropertyName = "j")]
    public string Setting10 { get; set; }
    [JsonProperty(PropertyName = "k")]
    public string Setting11 { get; set; }
    [JsonProperty(PropertyName = "l")]
    public string Setting12 { get; set; }
    [JsonProperty(PropertyName = "m")]
    public string Setting13 { get; set; }
    [JsonProperty(PropertyName = "n")]
    public string Setting14 { get; set; }
    [JsonProperty(PropertyName = "o")]
    public string Setting15 { get; set; }
    [JsonProperty(PropertyName = "p")]
    public string Setting16 { get; set; }
    [JsonProperty(PropertyName = "q")]
    public string Setting17 { get; set; }
    [JsonProperty(PropertyName = "r")]
    public string Setting18 { get; set; }
    [JsonProperty(PropertyName = "s")]
    public string Setting19 { get; set; }
    [JsonProperty(PropertyName = "t")]
    public string Setting20 { get; set; }
    [JsonProperty(PropertyName = "u")]
    public string Setting21 { get; set; }
    [JsonProperty(PropertyName = "v")]
    public string Setting22 { get; set; }
    [JsonProperty(PropertyName = "w")]
    public string Setting23 { get; set; }
    [JsonProperty(PropertyName = "x")]
    public string Setting24 { get; set; }
    [JsonProperty(PropertyName = "y")]
    public string Setting25 { get; set; }
    [JsonProperty(PropertyName = "z")]
    public string Setting26 { get; set; }
    /// <summary>
    /// Here the names switch to the two-character form a1 to e1, continuing the sequence after z.
    /// </summary>
    [JsonProperty(PropertyName = "a1")]
    public string Setting27 { get; set; }
    [JsonProperty(PropertyName = "b1")]
    public string Setting28 { get; set; }
    [JsonProperty(PropertyName = "c1")]
    public string Setting29 { get; set; }
    [JsonProperty(PropertyName = "d1")]
    public string Setting30 { get; set; }
    [JsonProperty(PropertyName = "e1")]
    public string Setting31 { get; set; }
    #endregion

    #region Public Methods

    /// <summary>
    /// Each property is read from the column whose name ResourceStrings returns for the given
    /// index. A table that lacks some of these columns is accepted, and those properties stay null.
    /// A null row throws NullReferenceException on the first lookup, because getNullableValue
    /// dereferences holder.Row.Table.
    /// </summary>
    public static ProductSettings FromDataRow(DataRow dr)
    {
        // The local is declared without an initializer. Assigning its only field on the next line
        // is enough for the compiler to treat the struct as definitely assigned before it is
        // passed by ref.
        RowHolder holder;
        holder.Row = dr;
        // Object-initializer assignments run in the order written, so lookups go from Setting01 to
        // Setting31. If one throws, for instance on a non-string cell, no instance is returned.
        return new ProductSettings()
        {
            Setting01 = getNullableValue(ResourceStrings.GetString(8917), ref holder),
            Setting02 = getNullableValue(ResourceStrings.GetString(8858), ref holder),
            Setting03 = getNullableValue(ResourceStrings.GetString(8841), ref holder),
            Setting04 = getNullableValue(ResourceStrings.GetString(8573), ref holder),
            Setting05 = getNullableValue(ResourceStrings.GetString(8546), ref holder),
            Setting06 = getNullableValue(ResourceStrings.GetString(8534), ref holder),
            Setting07 = getNullableValue(ResourceStrings.GetString(8480), ref holder),
            Setting08 = getNullableValue(ResourceStrings.GetString(8490), ref holder),
            Setting09 = getNullableValue(ResourceStrings.GetString(8465), ref holder),
            Setting10 = getNullableValue(ResourceStrings.GetString(8700), ref holder),
            Setting11 = getNullableValue(ResourceStrings.GetString(8684), ref holder),
            Setting12 = getNullableValue(ResourceStrings.GetString(8663), ref holder),
            Setting13 = getNullableValue(ResourceStrings.GetString(8629), ref holder),
            Setting14 = getNullableValue(ResourceStrings.GetString(8613), ref holder),
            Setting15 = getNullableValue(ResourceStrings.GetString(8616), ref holder),
            Setting16 = getNullableValue(ResourceStrings.GetString(8585), ref holder),
            Setting17 = getNullableValue(ResourceStrings.GetString(8316), ref holder),
            Setting18 = getNullableValue(ResourceStrings.GetString(8290), ref holder),
            Setting19 = getNullableValue(ResourceStrings.GetString(8260), ref holder),
            Setting20 = getNullableValue(ResourceStrings.GetString(8250), ref holder),
            Setting21 = getNullableValue(ResourceStrings.GetString(8236), ref holder),
            Setting22 = getNullableValue(ResourceStrings.GetString(8214), ref holder),
            Setting23 = getNullableValue(ResourceStrings.GetString(8223), ref holder),
            Setting24 = getNullableValue(ResourceStrings.GetString(8194), ref holder),
            Setting25 = getNullableValue(ResourceStrings.GetString(11254), ref holder),
            Setting26 = getNullableValue(ResourceStrings.GetString(11171), ref holder),
            Setting27 = getNullableValue(ResourceStrings.GetString(11166), ref holder),
            Setting28 = getNullableValue(ResourceStrings.GetString(11138), ref holder),
            Setting29 = getNullableValue(ResourceStrings.GetString(10870), ref holder),
            Setting30 = getNullableValue(ResourceStrings.GetString(10873), ref holder),
            Setting31 = getNullableValue(ResourceStrings.GetString(10860), ref holder),
        };
    }

    /// <summary>
    /// The body is empty, so calling this on a plain ProductSettings changes no setting; because it
    /// is virtual, a subclass can supply its own behaviour.
    /// </summary>
    public virtual void Reset()
    {
    }

    /// <summary>
    /// Writes all thirty-one values into returnValues, which the caller owns and keeps using. The
    /// JObject indexer adds a key that is absent and replaces one that is present, so unrelated
    /// keys are left alone. A null data argument throws NullReferenceException at the first
    /// property read.
    /// </summary>
    public static void SaveToJson(ProductSettings data, JObject returnValues)
    {
        // Each key comes from its own ResourceStrings index. SaveToJson, FromJson and LoadFromJson
        // share no index, so changing the key for one setting means finding its index separately
        // in each of the three methods.
        returnValues[ResourceStrings.GetString(10833)] = data.Setting01;
        returnValues[ResourceStrings.GetString(10808)] = data.Setting02;
        returnValues[ResourceStrings.GetString(10810)] = data.Setting03;
        returnValues[ResourceStrings.GetString(10753)] = data.Setting04;
        returnValues[ResourceStrings.GetString(10984)] = data.Setting05;
        returnValues[ResourceStrings.GetString(10986)] = data.Setting06;
        returnValues[ResourceStrings.GetString(10933)] = data.Setting07;
        returnValues[ResourceStrings.GetString(10935)] = data.Setting08;
        returnValues[ResourceStrings.GetString(10907)] = data.Setting09;
        returnValues[ResourceStrings.GetString(10887)] = data.Setting10;
        returnValues[ResourceStrings.GetString(10881)] = data.Setting11;
        returnValues[ResourceStrings.GetString(10889)] = data.Setting12;
        returnValues[ResourceStrings.GetString(10891)] = data.Setting13;
        returnValues[ResourceStrings.GetString(10613)] = data.Setting14;
        returnValues[ResourceStrings.GetString(10615)] = data.Setting15;
        returnValues[ResourceStrings.GetString(10609)] = data.Setting16;
        returnValues[ResourceStrings.GetString(10611)] = data.Setting17;
        returnValues[ResourceStrings.GetString(10621)] = data.Setting18;
        returnValues[ResourceStrings.GetString(10623)] = data.Setting19;
        returnValues[ResourceStrings.GetString(10617)] = data.Setting20;
        returnValues[ResourceStrings.GetString(10619)] = data.Setting21;
        returnValues[ResourceStrings.GetString(10597)] = data.Setting22;
        returnValues[ResourceStrings.GetString(10599)] = data.Setting23;
        returnValues[ResourceStrings.GetString(10593)] = data.Setting24;
        returnValues[ResourceStrings.GetString(10595)] = data.Setting25;
        returnValues[ResourceStrings.GetString(10605)] = data.Setting26;
        returnValues[ResourceStrings.GetString(10607)] = data.Setting27;
        returnValues[ResourceStrings.GetString(10602)] = data.Setting28;
        returnValues[ResourceStrings.GetString(10581)] = data.Setting29;
        returnValues[ResourceStrings.GetString(10576)] = data.Setting30;
        returnValues[ResourceStrings.GetString(10579)] = data.Setting31;
    }

    /// <summary>
    /// Builds a new instance from json. Every property goes through
    /// JsonMapper.GetValue&lt;string&gt;, so JsonMapper alone decides what a missing or non-string
    /// key yields.
    /// </summary>
    public static ProductSettings FromJson(JObject json)
    {
        return new ProductSettings()
        {
            Setting01 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10585)),
            Setting02 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10587)),
            Setting03 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10565)),
            Setting04 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10567)),
            Setting05 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10561)),
            Setting06 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10563)),
            Setting07 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10573)),
            Setting08 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10575)),
            Setting09 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10569)),
            Setting10 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10571)),
            Setting11 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10549)),
            Setting12 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10551)),
            Setting13 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10545)),
            Setting14 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10547)),
            Setting15 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10557)),
            Setting16 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10559)),
            Setting17 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10553)),
            Setting18 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10555)),
            Setting19 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10533)),
            Setting20 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10535)),
            Setting21 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10529)),
            Setting22 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10531)),
            Setting23 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10541)),
            Setting24 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10543)),
            Setting25 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10512)),
            Setting26 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(10503)),
            Setting27 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(22112)),
            Setting28 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(22115)),
            Setting29 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(22126)),
            Setting30 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(22123)),
            Setting31 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(24099)),
        };
    }

    /// <summary>
    /// Overwrites all thirty-one properties of an existing instance in place, so references held
    /// elsewhere see the new values. Because every property is assigned, a key absent from json
    /// does not keep the old value; the property gets whatever JsonMapper.GetValue returns for that
    /// key. data must not be null.
    /// </summary>
    public static void LoadFromJson(ProductSettings data, JObject json)
    {
        data.Setting01 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(24068));
        data.Setting02 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(24064));
        data.Setting03 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(24045));
        data.Setting04 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(24047));
        data.Setting05 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(24041));
        data.Setting06 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(24043));
        data.Setting07 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(24023));
        data.Setting08 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(24017));
        data.Setting09 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(24019));
        data.Setting10 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(24029));
        data.Setting11 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(24031));
        data.Setting12 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(24025));
        data.Setting13 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(24027));
        data.Setting14 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(24005));
        data.Setting15 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(24007));
        data.Setting16 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(24001));
        data.Setting17 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(24003));
        data.Setting18 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(24013));
        data.Setting19 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(24015));
        data.Setting20 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(24009));
        data.Setting21 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(24011));
        data.Setting22 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(23989));
        data.Setting23 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(23991));
        data.Setting24 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(23985));
        data.Setting25 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(23987));
        data.Setting26 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(23997));
        data.Setting27 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(23999));
        data.Setting28 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(23994));
        data.Setting29 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(23973));
        data.Setting30 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(23968));
        data.Setting31 = JsonMapper.GetValue<string>(json, ResourceStrings.GetString(23971));
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Returns null both when the table has no column of that name and when the cell holds DBNull,
    /// so callers cannot tell the two cases apart. Any other value is cast to string.
    /// </summary>
    private static string getNullableValue(string columnName, ref RowHolder holder)
    {
        // Checking the column collection first avoids the ArgumentException that the DataRow
        // string indexer throws for an unknown column name.
        if (!holder.Row.Table.Columns.Contains(columnName))
        {
            return null;
        }
        object value = holder.Row[columnName];
        // The cast is a reference conversion, not a formatting step: a cell holding an int such as
        // 5 throws InvalidCastException instead of producing "5".
        return value == DBNull.Value ? null : (string)value;
    }

    /// <summary>
    /// LayoutKind.Auto leaves field layout to the runtime. The struct is private and only carries
    /// the row from FromDataRow to getNullableValue by ref, so no code here depends on its layout.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct RowHolder
    {
        /// <summary>
        /// This is the only field, and it must be set before the struct is used, as FromDataRow
        /// does.
        /// </summary>
        public DataRow Row;
    }

    #endregion
}
