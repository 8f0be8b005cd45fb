/*
 * Holds a flat record of 31 optional string values and moves it between a DataRow, hand-built
 * JObjects and attribute-driven Newtonsoft serialization. FromDataRow reads each value from a
 * named column. WriteToJson copies every value into a caller's JObject, and CreateFromJson and
 * PopulateFromJson read them back into a new or an existing record. Column names and hand-written
 * JSON keys are fetched from StringTable by number, while attribute-driven serialization uses the
 * short names on the properties. The static methods share no state and need no call order; each
 * works only on the objects passed to it.
 */
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Color = System.Drawing.Color;

/// <summary>
/// Opt-in mode means only members marked with JsonProperty are serialized, so a member added
/// without the attribute stays out of the JSON. The converter named here is used for this class
/// when it is serialized with Newtonsoft.
/// </summary>
[JsonObject(MemberSerialization.OptIn), JsonConverter(typeof(RegisteredJsonConverter<ProductRecord>))]
public class ProductRecord : ILicenseProviderInfo
{
    /// <summary>
    /// The short names a through z and then a1 through e1 are the keys of the attribute-driven
    /// form. Renaming one changes that form, so JSON stored under the old name would no longer
    /// reach this property.
    /// </summary>
    [JsonProperty("a")]
    public string? PartA { get; set; }
    [JsonProperty("b")]
    public string? PartB { get; set; }
    [JsonProperty("c")]
    public string? PartC { get; set; }
    [JsonProperty("d")]
    public string? PartD { get; set; }
    [JsonProperty("e")]
    public string? PartE { get; set; }
    [JsonProperty("f")]
    public string? PartF { get; set; }
    [JsonProperty("g")]
    public string? PartG { get; set; }
    [JsonProperty("h")]
    public string? PartH { get; set; }
    [JsonProperty("i")]
    public string? PartI { get; set; }
    [JsonProperty("j")]
    public string? PartJ { get; set; }
    [JsonProperty("k")]
    public string? PartK { get; set; }
    [JsonProperty("l")]
    public string? PartL { get; set; }
    [JsonProperty("m")]
    public string? PartM { get; set; }
    [JsonProperty("n")]
    public string? PartN { get; set; }
    [JsonProperty("o")]
    public string? PartO { get; set; }
    [JsonProperty("p")]
    public string? PartP { get; set; }
    [JsonProperty("q")]
    public string? PartQ { get; set; }
    [JsonProperty("r")]
    public string? PartR { get; set; }
    [JsonProperty("s")]
    public string? PartS { get; set; }
    [JsonProperty("t")]
    public string? PartT { get; set; }
    [JsonProperty("u")]
    public string? PartU { get; set; }
    [JsonProperty("v")]
    public string? PartV { get; set; }
    [JsonProperty("w")]
    public string? PartW { get; set; }
    [JsonProperty("x")]
    public string? PartX { get; set; }
    [JsonProperty("y")]
    public string? PartY { get; set; }
    [JsonProperty("z")]
    public string? PartZ { get; set; }
    /// <summary>
    /// After z the naming goes on with a 1 suffix up to e1, giving 31 properties in all. Each of
    /// the four mapping methods below lists every one of them, so a new property has to be added to
    /// each.
    /// </summary>
    [JsonProperty("a1")]
    public string? PartA1 { get; set; }
    [JsonProperty("b1")]
    public string? PartB1 { get; set; }
    [JsonProperty("c1")]
    public string? PartC1 { get; set; }
    [JsonProperty("d1")]
    public string? PartD1 { get; set; }
    [JsonProperty("e1")]
    public string? PartE1 { get; set; }
    /// <summary>
    /// Builds a new record from one DataRow, looking up each property's column by a StringTable
    /// name, so the row's table schema decides which properties get filled. For example, a table
    /// holding only the columns for PartA and PartB yields a record with those two set and the
    /// other 29 left null.
    /// </summary>
    public static ProductRecord FromDataRow(DataRow tableData)
    {
        // The row is copied into a local that is passed by ref to GetValue. Because GetValue never
        // reassigns it, all 31 lookups read the same row.
        var localTableData = tableData;
        // Object initializers run in the order written, so lookups go from PartA to PartE1. The
        // first cast that throws stops construction, and no record is returned.
        return new ProductRecord
        {
            PartA = GetValue(StringTable.egc(41975), ref localTableData)
            , PartB = GetValue(StringTable.egc(41878), ref localTableData)
            , PartC = GetValue(StringTable.egc(41918), ref localTableData)
            , PartD = GetValue(StringTable.egc(41807), ref localTableData)
            , PartE = GetValue(StringTable.egc(41810), ref localTableData)
            , PartF = GetValue(StringTable.egc(41738), ref localTableData)
            , PartG = GetValue(StringTable.egc(41791), ref localTableData)
            , PartH = GetValue(StringTable.egc(41693), ref localTableData)
            , PartI = GetValue(StringTable.egc(41702), ref localTableData)
            , PartJ = GetValue(StringTable.egc(41705), ref localTableData)
            , PartK = GetValue(StringTable.egc(41721), ref localTableData)
            , PartL = GetValue(StringTable.egc(41637), ref localTableData)
            , PartM = GetValue(StringTable.egc(41640), ref localTableData)
            , PartN = GetValue(StringTable.egc(41656), ref localTableData)
            , PartO = GetValue(StringTable.egc(41549), ref localTableData)
            , PartP = GetValue(StringTable.egc(41567), ref localTableData)
            , PartQ = GetValue(StringTable.egc(41570), ref localTableData)
            , PartR = GetValue(StringTable.egc(41588), ref localTableData)
            , PartS = GetValue(StringTable.egc(41596), ref localTableData)
            , PartT = GetValue(StringTable.egc(41474), ref localTableData)
            , PartU = GetValue(StringTable.egc(41480), ref localTableData)
            , PartV = GetValue(StringTable.egc(42493), ref localTableData)
            , PartW = GetValue(StringTable.egc(42372), ref localTableData)
            , PartX = GetValue(StringTable.egc(42377), ref localTableData)
            , PartY = GetValue(StringTable.egc(42387), ref localTableData)
            , PartZ = GetValue(StringTable.egc(42395), ref localTableData)
            , PartA1 = GetValue(StringTable.egc(42309), ref localTableData)
            , PartB1 = GetValue(StringTable.egc(42313), ref localTableData)
            , PartC1 = GetValue(StringTable.egc(42333), ref localTableData)
            , PartD1 = GetValue(StringTable.egc(42338), ref localTableData)
            , PartE1 = GetValue(StringTable.egc(42359), ref localTableData)
        };

        // Being static, this local function captures nothing and sees only the column name and row
        // passed to it.
        static string? GetValue(string columnName, ref DataRow tableData)
        {
            // Checking the table's columns first turns an absent column into null instead of the
            // ArgumentException that the DataRow string indexer throws for an unknown name.
            if (!tableData.Table.Columns.Contains(columnName))
                return null; // Column doesn't exist in the new scheme
            // The cell is cast straight to string?, so it must hold a string or a null reference.
            // A DBNull cell or any other type, such as an int, makes the cast throw
            // InvalidCastException.
            return (string?)tableData[columnName];
        }
    }

    /// <summary>
    /// The body is empty, so calling it has no effect on this type; being virtual, a subclass can
    /// override it.
    /// </summary>
    public virtual void ReloadProviderInfo()
    {
    }

    /// <summary>
    /// Copies every property into an existing JObject under keys from StringTable. It overwrites
    /// any value already under the same key and leaves other keys untouched. Both arguments are
    /// dereferenced right away, so a null src or dest throws.
    /// </summary>
    public static void WriteToJson(ProductRecord src, JObject dest)
    {
        // These keys are looked up separately from the JsonProperty names above, so changing one
        // doesn't change the other.
        dest[StringTable.egc(42362)] = src.PartA;
        dest[StringTable.egc(42360)] = src.PartB;
        dest[StringTable.egc(42246)] = src.PartC;
        dest[StringTable.egc(42244)] = src.PartD;
        dest[StringTable.egc(42242)] = src.PartE;
        dest[StringTable.egc(42240)] = src.PartF;
        dest[StringTable.egc(42254)] = src.PartG;
        dest[StringTable.egc(42252)] = src.PartH;
        dest[StringTable.egc(42250)] = src.PartI;
        dest[StringTable.egc(42248)] = src.PartJ;
        dest[StringTable.egc(42262)] = src.PartK;
        dest[StringTable.egc(42260)] = src.PartL;
        dest[StringTable.egc(42258)] = src.PartM;
        dest[StringTable.egc(42256)] = src.PartN;
        dest[StringTable.egc(42270)] = src.PartO;
        dest[StringTable.egc(42268)] = src.PartP;
        dest[StringTable.egc(42266)] = src.PartQ;
        dest[StringTable.egc(42264)] = src.PartR;
        dest[StringTable.egc(42278)] = src.PartS;
        dest[StringTable.egc(42276)] = src.PartT;
        dest[StringTable.egc(42274)] = src.PartU;
        dest[StringTable.egc(42272)] = src.PartV;
        dest[StringTable.egc(42286)] = src.PartW;
        dest[StringTable.egc(42284)] = src.PartX;
        dest[StringTable.egc(42282)] = src.PartY;
        dest[StringTable.egc(42280)] = src.PartZ;
        dest[StringTable.egc(42294)] = src.PartA1;
        dest[StringTable.egc(42289)] = src.PartB1;
        dest[StringTable.egc(42302)] = src.PartC1;
        dest[StringTable.egc(42183)] = src.PartD1;
        dest[StringTable.egc(42180)] = src.PartE1;
    }

    /// <summary>
    /// Builds a fresh record from a JObject, reading each property through
    /// JsonMapper.GetValueAs&lt;string&gt; with a StringTable key. What is stored for a missing or
    /// non-string token is left to that helper.
    /// </summary>
    public static ProductRecord CreateFromJson(JObject src)
    {
        // These keys are separate StringTable entries from those in WriteToJson. A round trip from
        // WriteToJson to CreateFromJson therefore relies on each pair of entries resolving to the
        // same text.
        return new ProductRecord
        {
            PartA = JsonMapper.GetValueAs<string>(src, StringTable.egc(42148))
            , PartB = JsonMapper.GetValueAs<string>(src, StringTable.egc(42158))
            , PartC = JsonMapper.GetValueAs<string>(src, StringTable.egc(42156))
            , PartD = JsonMapper.GetValueAs<string>(src, StringTable.egc(42162))
            , PartE = JsonMapper.GetValueAs<string>(src, StringTable.egc(42720))
            , PartF = JsonMapper.GetValueAs<string>(src, StringTable.egc(42734))
            , PartG = JsonMapper.GetValueAs<string>(src, StringTable.egc(42732))
            , PartH = JsonMapper.GetValueAs<string>(src, StringTable.egc(42730))
            , PartI = JsonMapper.GetValueAs<string>(src, StringTable.egc(42741))
            , PartJ = JsonMapper.GetValueAs<string>(src, StringTable.egc(42739))
            , PartK = JsonMapper.GetValueAs<string>(src, StringTable.egc(42737))
            , PartL = JsonMapper.GetValueAs<string>(src, StringTable.egc(42751))
            , PartM = JsonMapper.GetValueAs<string>(src, StringTable.egc(42746))
            , PartN = JsonMapper.GetValueAs<string>(src, StringTable.egc(42744))
            , PartO = JsonMapper.GetValueAs<string>(src, StringTable.egc(42630))
            , PartP = JsonMapper.GetValueAs<string>(src, StringTable.egc(42628))
            , PartQ = JsonMapper.GetValueAs<string>(src, StringTable.egc(42624))
            , PartR = JsonMapper.GetValueAs<string>(src, StringTable.egc(42638))
            , PartS = JsonMapper.GetValueAs<string>(src, StringTable.egc(42636))
            , PartT = JsonMapper.GetValueAs<string>(src, StringTable.egc(42634))
            , PartU = JsonMapper.GetValueAs<string>(src, StringTable.egc(42632))
            , PartV = JsonMapper.GetValueAs<string>(src, StringTable.egc(42646))
            , PartW = JsonMapper.GetValueAs<string>(src, StringTable.egc(42644))
            , PartX = JsonMapper.GetValueAs<string>(src, StringTable.egc(42642))
            , PartY = JsonMapper.GetValueAs<string>(src, StringTable.egc(42640))
            , PartZ = JsonMapper.GetValueAs<string>(src, StringTable.egc(42673))
            , PartA1 = JsonMapper.GetValueAs<string>(src, StringTable.egc(42684))
            , PartB1 = JsonMapper.GetValueAs<string>(src, StringTable.egc(42681))
            , PartC1 = JsonMapper.GetValueAs<string>(src, StringTable.egc(42566))
            , PartD1 = JsonMapper.GetValueAs<string>(src, StringTable.egc(45328))
            , PartE1 = JsonMapper.GetValueAs<string>(src, StringTable.egc(45355))
        };
    }

    /// <summary>
    /// Does the same mapping as CreateFromJson but writes into an existing record. All 31
    /// properties are reassigned, so no earlier value survives, even for keys absent from src.
    /// </summary>
    public static void PopulateFromJson(ProductRecord dest, JObject src)
    {
        // PopulateFromJson reads through its own set of StringTable entries, so a renamed key has
        // to be changed in each JSON method that should see it.
        dest.PartA = JsonMapper.GetValueAs<string>(src, StringTable.egc(45352));
        dest.PartB = JsonMapper.GetValueAs<string>(src, StringTable.egc(45250));
        dest.PartC = JsonMapper.GetValueAs<string>(src, StringTable.egc(45248));
        dest.PartD = JsonMapper.GetValueAs<string>(src, StringTable.egc(45262));
        dest.PartE = JsonMapper.GetValueAs<string>(src, StringTable.egc(45260));
        dest.PartF = JsonMapper.GetValueAs<string>(src, StringTable.egc(45282));
        dest.PartG = JsonMapper.GetValueAs<string>(src, StringTable.egc(45280));
        dest.PartH = JsonMapper.GetValueAs<string>(src, StringTable.egc(45294));
        dest.PartI = JsonMapper.GetValueAs<string>(src, StringTable.egc(45292));
        dest.PartJ = JsonMapper.GetValueAs<string>(src, StringTable.egc(45187));
        dest.PartK = JsonMapper.GetValueAs<string>(src, StringTable.egc(45185));
        dest.PartL = JsonMapper.GetValueAs<string>(src, StringTable.egc(45199));
        dest.PartM = JsonMapper.GetValueAs<string>(src, StringTable.egc(45197));
        dest.PartN = JsonMapper.GetValueAs<string>(src, StringTable.egc(45210));
        dest.PartO = JsonMapper.GetValueAs<string>(src, StringTable.egc(45208));
        dest.PartP = JsonMapper.GetValueAs<string>(src, StringTable.egc(45222));
        dest.PartQ = JsonMapper.GetValueAs<string>(src, StringTable.egc(45220));
        dest.PartR = JsonMapper.GetValueAs<string>(src, StringTable.egc(45218));
        dest.PartS = JsonMapper.GetValueAs<string>(src, StringTable.egc(45216));
        dest.PartT = JsonMapper.GetValueAs<string>(src, StringTable.egc(45230));
        dest.PartU = JsonMapper.GetValueAs<string>(src, StringTable.egc(45228));
        dest.PartV = JsonMapper.GetValueAs<string>(src, StringTable.egc(45226));
        dest.PartW = JsonMapper.GetValueAs<string>(src, StringTable.egc(45224));
        dest.PartX = JsonMapper.GetValueAs<string>(src, StringTable.egc(45238));
        dest.PartY = JsonMapper.GetValueAs<string>(src, StringTable.egc(45123));
        dest.PartZ = JsonMapper.GetValueAs<string>(src, StringTable.egc(45121));
        dest.PartA1 = JsonMapper.GetValueAs<string>(src, StringTable.egc(45151));
        dest.PartB1 = JsonMapper.GetValueAs<string>(src, StringTable.egc(45148));
        dest.PartC1 = JsonMapper.GetValueAs<string>(src, StringTable.egc(45145));
        dest.PartD1 = JsonMapper.GetValueAs<string>(src, StringTable.egc(45158));
        dest.PartE1 = JsonMapper.GetValueAs<string>(src, StringTable.egc(45155));
    }
}
