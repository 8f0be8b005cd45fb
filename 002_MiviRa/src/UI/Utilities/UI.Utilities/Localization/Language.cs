/*
 * Defines the application's supported UI languages as a fixed table of CultureEntry records and
 * looks them up by culture. Static initialization fills All first, then the static constructor
 * indexes every entry into ByName by culture name and into ById by Id. FindByCulture walks a
 * culture's parent chain until a name matches, and falls back to the first entry when none does;
 * FindCurrent applies it to the calling thread's UI culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

public class CultureEntry
{
	#region Public constructors

	/// <summary>
	/// Plain holder; constructing an entry registers nothing, only the static constructor adds the
	/// entries of All to the lookup dictionaries.
	/// </summary>
	public CultureEntry(CultureInfo culture, 
		string displayName, 
		string code, 
		int  id) 
	{
		Culture     = culture;
		DisplayName = displayName;
		Code        = code;
		Id          = id;
	}

	#endregion

	#region Static constructor

	/// <summary>
	/// Runs after the static field initializers, so s_all, s_byName and s_byId are already built
	/// when this loop reads All.
	/// </summary>
	static CultureEntry()
	{
		foreach (var entry in All)
		{
			// Indexer assignment overwrites, so if two entries shared a culture name or an Id, the
			// later one in All would win without error.
			ByName[entry.Culture.Name] = entry;
			ById[entry.Id] = entry;
		}
	}

	#endregion

	#region Public properties
	
	/// <summary>
	/// Culture info of a current language
	/// </summary>
	public CultureInfo Culture
	{
		get
		{
			return _culture;
		}
		set
		{
			// Reassigning Culture after type initialization does not re-key ByName; the dictionary
			// keeps the name seen by the static constructor.
			_culture = value;
		}
	}

    /// <summary>
    /// Display name of the culture
    /// </summary>
    public string DisplayName
    {
		get
		{
			return _displayName;
		}
		set
		{
			 _displayName = value;
		}
	}

    /// <summary>
    /// Code of the culture
    /// </summary>
    public string Code
    {
		get
		{
			return _code;
		}
		set
		{
			 _code = value;
		}
	}

    /// <summary>
    /// Stored culture's index
    /// </summary>
    public int Id
    {
		get
		{
			return _id;
		}
		set
		{
			 // Likewise, changing Id leaves ById keyed by the old value; the listed entries use
			 // Ids 0 to 27, matching their positions in All.
			 _id = value;
		}
	}
	
	#endregion

	#region Public static properties

	/// <summary>
	/// A collection of languages, indexed by culture name
	/// </summary>
    public static Dictionary<string, CultureEntry> ByName
	{
		get
		{
			return s_byName;
		}
	}

    /// <summary>
    /// A collection of languages, indexed by culture's index 
    /// </summary>
    public static Dictionary<int, CultureEntry> ById
	{
		get
		{
			return s_byId;
		}
	}

    /// <summary>
    /// An array of languages, indexed by culture's index
    /// </summary>
    public static CultureEntry[] All
	{
		get
		{
			return s_all;
		}
	}

	#endregion

	#region Public static methods

	/// <summary>
	/// Get instance of the <see cref="CultureEntry"/> class 
	/// according to culture info
	/// </summary>
	/// <param name="cultureInfo">Culture info</param>
	/// <returns><see cref="CultureEntry"/> instance</returns>
	public static CultureEntry FindByCulture(CultureInfo cultureInfo)
	{
		// TryGetValue resets this to null on each miss, so it is non-null only after a match.
		CultureEntry? language;

		while (true)
		{
			if (ByName.TryGetValue(cultureInfo.Name, out language))
				break;

			// A miss moves to the parent culture, for example from a specific culture to its
			// neutral culture, which is tried on the next pass.
			cultureInfo = cultureInfo.Parent;

			// The walk stops once the parent reaches the invariant culture, which is then not
			// looked up itself; an invariant culture passed in is tried once before this check
			// ends the loop.
			if (cultureInfo == CultureInfo.InvariantCulture)
				break;
		}

		// No match anywhere in the chain falls back to the first table entry, so the method never
		// returns null.
		return language ?? All[0];
    }

	public static CultureEntry FindCurrent()
	{
		// CurrentUICulture is per thread, so different threads can resolve to different entries.
		return FindByCulture(Thread.CurrentThread.CurrentUICulture);
	}
	
	#endregion

	#region Private variables

	private CultureInfo _culture;
	private string _displayName;
	private string _code;
	private int _id;

	/// <summary>
	/// A dictionary of cultures, indexed by culture name
	/// </summary>
	private static readonly Dictionary<string, CultureEntry> s_byName = new();

	/// <summary>
	/// A dictionary of cultures, indexed by culture position
	/// </summary>
	private static readonly Dictionary<int, CultureEntry> s_byId = new();

	/// <summary>
	/// All available cultures with custom info
	/// </summary>
	private static readonly CultureEntry[] s_all = {
		new CultureEntry(new CultureInfo(StringTable.Get(40592)), StringTable.Get(40605), StringTable.Get(40560), 0),
		new CultureEntry(new CultureInfo(StringTable.Get(40573)), StringTable.Get(40454), StringTable.Get(37267), 1),
		new CultureEntry(new CultureInfo(StringTable.Get(37292)), StringTable.Get(37303), StringTable.Get(37299), 2),
		new CultureEntry(new CultureInfo(StringTable.Get(37310)), StringTable.Get(37307), StringTable.Get(37191), 3),
		new CultureEntry(new CultureInfo(StringTable.Get(37616)), StringTable.Get(37629), StringTable.Get(37624), 4),
		new CultureEntry(new CultureInfo(StringTable.Get(37509)), StringTable.Get(37506), StringTable.Get(37504), 5),
		new CultureEntry(new CultureInfo(StringTable.Get(37517)), StringTable.Get(37514), StringTable.Get(37521), 6),
		new CultureEntry(new CultureInfo(StringTable.Get(38295)), StringTable.Get(38107), StringTable.Get(38078), 7),
		new CultureEntry(new CultureInfo(StringTable.Get(38075)), StringTable.Get(38072), StringTable.Get(37958), 8),
		new CultureEntry(new CultureInfo(StringTable.Get(37968)), StringTable.Get(37981), StringTable.Get(37979), 9),
		new CultureEntry(new CultureInfo(StringTable.Get(37976)), StringTable.Get(37989), StringTable.Get(44414), 10),
		new CultureEntry(new CultureInfo(StringTable.Get(44409)), StringTable.Get(44292), StringTable.Get(44290), 11),
		new CultureEntry(new CultureInfo(StringTable.Get(44303)), StringTable.Get(42965), StringTable.Get(42728), 12),
		new CultureEntry(new CultureInfo(StringTable.Get(42749)), StringTable.Get(42626), StringTable.Get(42654), 13),
		new CultureEntry(new CultureInfo(StringTable.Get(42651)), StringTable.Get(42660), StringTable.Get(42658), 14),
		new CultureEntry(new CultureInfo(StringTable.Get(42670)), StringTable.Get(42679), StringTable.Get(42677), 15),
		new CultureEntry(new CultureInfo(StringTable.Get(42687)), StringTable.Get(42590), StringTable.Get(42611), 16),
		new CultureEntry(new CultureInfo(StringTable.Get(42532)), StringTable.Get(47575), StringTable.Get(47596), 17),
		new CultureEntry(new CultureInfo(StringTable.Get(47593)), StringTable.Get(47606), StringTable.Get(47604), 18),
		new CultureEntry(new CultureInfo(StringTable.Get(47601)), StringTable.Get(47614), StringTable.Get(47612), 19),
		new CultureEntry(new CultureInfo(StringTable.Get(47609)), StringTable.Get(47494), StringTable.Get(47492), 20),
		new CultureEntry(new CultureInfo(StringTable.Get(47489)), StringTable.Get(47502), StringTable.Get(47500), 21),
		new CultureEntry(new CultureInfo(StringTable.Get(47497)), StringTable.Get(47507), StringTable.Get(47505), 22),
		new CultureEntry(new CultureInfo(StringTable.Get(47517)), StringTable.Get(47514), StringTable.Get(47512), 23),
		new CultureEntry(new CultureInfo(StringTable.Get(47525)), StringTable.Get(47522), StringTable.Get(47428), 24),
		new CultureEntry(new CultureInfo(StringTable.Get(47425)), StringTable.Get(47438), StringTable.Get(47436), 25),
		new CultureEntry(new CultureInfo(StringTable.Get(47398)), StringTable.Get(47216), StringTable.Get(47126), 26),
		new CultureEntry(new CultureInfo(StringTable.Get(47146)), StringTable.Get(47157), StringTable.Get(47154), 27),
	};

	#endregion
}
