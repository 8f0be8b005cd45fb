/*
 * Defines the fixed list of UI cultures the application offers, each with a CultureInfo, two
 * display names and an index, and builds two lookup maps from it. FromCulture maps any culture to
 * a listed one by walking its parent chain, defaulting to the first entry. FromCurrentThread
 * applies this to the thread's UI culture, which LocalizedResources.ApplyCulture sets.
 */
using System;
using System.Collections.Generic;
using System.Threading;

public class SupportedCulture
{
    private System.Globalization.CultureInfo cultureInfo;
    private string englishName;
    private string nativeName;
    /// <summary>
    /// Equals the entry's position in all, and ByLcid is keyed by this value.
    /// </summary>
    private int index;

    private static readonly Dictionary<string, SupportedCulture> byName = new Dictionary<string, SupportedCulture>();
    private static readonly Dictionary<int, SupportedCulture> byLcid = new Dictionary<int, SupportedCulture>();
    /// <summary>
    /// Holds 28 entries with indexes 0 to 27 matching their array positions; each CultureInfo is
    /// built from a resource string, so an invalid name throws while the type initializes, and
    /// entry 0 is FromCulture's fallback.
    /// </summary>
    private static readonly SupportedCulture[] all = new[]
    {
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(10904)),ResourceStrings.GetString(10885),ResourceStrings.GetString(10590),0),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(10499)),ResourceStrings.GetString(10510),ResourceStrings.GetString(10506),1),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(10741)),ResourceStrings.GetString(10736),ResourceStrings.GetString(10748),2),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(10747)),ResourceStrings.GetString(10726),ResourceStrings.GetString(10720),3),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(10718)),ResourceStrings.GetString(10713),ResourceStrings.GetString(10715),4),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(10694)),ResourceStrings.GetString(10689),ResourceStrings.GetString(10691),5),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(21790)),ResourceStrings.GetString(21787),ResourceStrings.GetString(22003),6),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(22008)),ResourceStrings.GetString(22011),ResourceStrings.GetString(21985),7),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(21996)),ResourceStrings.GetString(21999),ResourceStrings.GetString(21993),8),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(20796)),ResourceStrings.GetString(20779),ResourceStrings.GetString(20759),9),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(20754)),ResourceStrings.GetString(20765),ResourceStrings.GetString(20767),10),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(20762)),ResourceStrings.GetString(20741),ResourceStrings.GetString(20743),11),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(20738)),ResourceStrings.GetString(20749),ResourceStrings.GetString(20751),12),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(20746)),ResourceStrings.GetString(20981),ResourceStrings.GetString(20983),13),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(20978)),ResourceStrings.GetString(20985),ResourceStrings.GetString(20987),14),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(20967)),ResourceStrings.GetString(20974),ResourceStrings.GetString(20968),15),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(20948)),ResourceStrings.GetString(20951),ResourceStrings.GetString(20945),16),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(20956)),ResourceStrings.GetString(20959),ResourceStrings.GetString(20953),17),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(20932)),ResourceStrings.GetString(20935),ResourceStrings.GetString(20929),18),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(20940)),ResourceStrings.GetString(20943),ResourceStrings.GetString(20937),19),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(20916)),ResourceStrings.GetString(20919),ResourceStrings.GetString(20913),20),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(20924)),ResourceStrings.GetString(20927),ResourceStrings.GetString(20921),21),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(20900)),ResourceStrings.GetString(20898),ResourceStrings.GetString(20908),22),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(20904)),ResourceStrings.GetString(20907),ResourceStrings.GetString(20885),23),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(20880)),ResourceStrings.GetString(20883),ResourceStrings.GetString(20893),24),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(20888)),ResourceStrings.GetString(20891),ResourceStrings.GetString(20869),25),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(20864)),ResourceStrings.GetString(20867),ResourceStrings.GetString(20878),26),
        new SupportedCulture(new System.Globalization.CultureInfo(ResourceStrings.GetString(20873)),ResourceStrings.GetString(20596),ResourceStrings.GetString(20593),27),
    };

    /// <summary>
    /// Static field initializers run before this body, so all is already filled; indexer assignment
    /// means a repeated culture name or index keeps the later entry instead of throwing.
    /// </summary>
    static SupportedCulture()
    {
        for (int i = 0; i < All.Length; i++)
        {
            SupportedCulture lang = All[i];

            // Keyed by CultureInfo.Name, the normalized form that FromCulture looks up.
            ByName[lang.Culture.Name] = lang;
            ByLcid[lang.Index] = lang;
        }
    }

    /// <summary>
    /// The code argument becomes EnglishName and itemName becomes NativeName.
    /// </summary>
    public SupportedCulture(System.Globalization.CultureInfo culture, string code, string itemName, int index)
    {
        this.Culture = culture;
        this.EnglishName = code;
        this.NativeName = itemName;
        this.Index = index;
    }

    public System.Globalization.CultureInfo Culture { get => cultureInfo; set => cultureInfo = value; }
    public string EnglishName { get => englishName; set => englishName = value; }
    public string NativeName { get => nativeName; set => nativeName = value; }
    public int Index
    {
        get => index;
        set => index = value;
    }

    public static Dictionary<string, SupportedCulture> ByName => SupportedCulture.byName;
    public static Dictionary<int, SupportedCulture> ByLcid => SupportedCulture.byLcid;
    public static SupportedCulture[] All => SupportedCulture.all;

    /// <summary>
    /// Tries the culture's own name, then each parent in turn. For example, an unlisted fr-CA falls
    /// back to fr if fr is listed. The walk stops when it reaches the invariant culture, and the
    /// invariant culture's own name is checked only when it is the culture passed in.
    /// </summary>
    public static SupportedCulture FromCulture(System.Globalization.CultureInfo culture)
    {
        SupportedCulture rt = null;

        do
        {
            if (SupportedCulture.ByName.TryGetValue(culture.Name, out SupportedCulture result))
            {
                rt = result;
                break;
            }
            culture = culture.Parent;
        }
        while (culture != System.Globalization.CultureInfo.InvariantCulture);

        // Returns the first table entry when no name in the chain is listed.
        return rt ?? SupportedCulture.all[0];
    }


    public static SupportedCulture FromCurrentThread()
    {
        // Reads the calling thread's UI culture, so other threads may get a different answer.
        return SupportedCulture.FromCulture(Thread.CurrentThread.CurrentUICulture);
    }
}
