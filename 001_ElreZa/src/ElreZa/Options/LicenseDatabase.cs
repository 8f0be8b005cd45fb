/*
 * Keeps key/value tables and a log table in a single SQLite file under the configured application
 * data folder, building each command from ResourceStrings text around a table name and passing
 * named parameters through DbConnectionExtensions. Every public method opens its own
 * SQLiteConnection and disposes it before returning or when enumeration ends. The readers yield
 * rows lazily, so no query runs until a caller enumerates. Register and EnsureInitialized both
 * create the folder and file under syncLock, and the log methods call EnsureInitialized before
 * they touch the log table.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using AlviTro;
using PellaRix;

using static System.IO.Path;

public class LicenseDatabase : ConfigStore
{
	#region Constructors
	public LicenseDatabase (
		IOptions<LicenseServerConfiguration> optionLicenseServerConfiguration,
		ILogger<LicenseServerLogCategory> logger)
	{
		// Only the bound Value is kept, so a later change to the options instance is not seen
		// here.
		this._licenseServerConfiguration = optionLicenseServerConfiguration.Value;
		this.Logger = logger;
	}
	#endregion

	#region Constant field(s)
	/// <summary>
	/// Both length limits below are inserted into the column definitions when CreateTable builds a
	/// new table.
	/// </summary>
	public const string DatabaseFileName = "AlviTro.sqlite";
	public const int MaxNameLength = 250;
	public const int MaxValueLength = 250;
	#endregion

	#region Instance field(s)
	private readonly ILicenseServerConfiguration _licenseServerConfiguration;
	/// <summary>
	/// Shared by Register and EnsureInitialized, so folder and file creation and table setup never
	/// run on two threads at once.
	/// </summary>
	protected object syncLock = new object ();
	/// <summary>
	/// Set by EnsureInitialized only; Register prepares storage without setting it.
	/// </summary>
	protected bool initialized;
	/// <summary>
	/// Register adds each short table name it is given; a name added twice stays as one entry.
	/// </summary>
	protected HashSet<string> knownTables = new HashSet<string> ();
	#endregion

	#region Instance properties
	public ILicenseServerConfiguration Configuration => this._licenseServerConfiguration;
	public ILogger Logger { get; }
	public string DataFolder => this.Configuration.AppDataFolderPath;
	/// <summary>
	/// Read on each call, so a change to AppDataFolderPath in the configuration moves the file for
	/// later calls.
	/// </summary>
	public string DatabasePath => Combine (this.DataFolder, ResourceStrings.GetString (3915));
	public string ConnectionString => ResourceStrings.GetString (3031) + this.DatabasePath + ResourceStrings.GetString (3009);
	#endregion

	#region Instance methods
	/// <summary>
	/// Opens one connection for all tables in the batch and holds syncLock throughout, so a second
	/// Register call waits until this whole batch is done. Each tableName is passed unprefixed, and
	/// CreateTable adds the same GetTableName prefix the other methods use, so a type passed later
	/// to Get or ReadPairs reaches that table.
	/// </summary>
	public virtual void Register (string componentName, IEnumerable<(string tableName, Func<IEnumerable<(string internalName, string publicName, string position)>> buildInitialValuesList)> tableActions)
	{
		LogHelper.Write (this.Logger, 1010000200, componentName);

		lock (this.syncLock) {
			// Runs before the connection opens so the folder and database file exist when the
			// connection string points at them.
			this.PrepareStorage ();

			using (var dataConnection = new SQLiteConnection (this.ConnectionString)) {
				LogHelper.Write (this.Logger, 1010000210, this.ConnectionString);
				dataConnection.Open ();

				foreach (var tableAction in tableActions) {
					var tableName = tableAction.tableName;
					var buildInitialValuesList = tableAction.buildInitialValuesList;
					LogHelper.Write (this.Logger, 1010000220, tableName);
					this.knownTables.Add (tableName);
					this.CreateTable (dataConnection, tableName, buildInitialValuesList);
				}
			}
		}
	}

	/// <summary>
	/// filterValue is bound as a command parameter, while tableName is joined into the text, so
	/// type must be a name the caller controls.
	/// </summary>
	public virtual IEnumerable<string> ListNames (string type, string filterValue)
	{
		// Caution: this is lazy evaluated. The sequential approach => dataReader.Close() does not apply!
		LogHelper.Write (this.Logger, 1010000230, type, filterValue);
		var tableName = this.GetTableName (type);
		using (var dataConnection = new SQLiteConnection (this.ConnectionString)) {
			LogHelper.Write (this.Logger, 1010000210, this.ConnectionString);
			dataConnection.Open ();
			// The reader and connection stay open while the caller is between items; they are
			// disposed when the loop ends or when the caller disposes the enumerator.
			using (var dataReader = DbConnectionExtensions.ExecuteReader (dataConnection, ResourceStrings.GetString (3629) + tableName + ResourceStrings.GetString (3812),
				ResourceStrings.GetString (3749), filterValue)) {
				while (dataReader.Read ()) {
					LogHelper.Write (this.Logger, 1010000240, dataReader[0].ToString ());
					yield return dataReader[0].ToString ();
				}
			}
		}
	}

	public virtual IEnumerable<(string name, string value)> ReadPairs (string type)
	{
		// Caution: this is lazy evaluated. The sequential approach => dataReader.Close() does not apply!
		LogHelper.Write (this.Logger, 1010000250, type);
		var tableName = this.GetTableName (type);
		using (var dataConnection = new SQLiteConnection (this.ConnectionString)) {
			LogHelper.Write (this.Logger, 1010000210, this.ConnectionString);
			dataConnection.Open ();
			using (var dataReader = DbConnectionExtensions.ExecuteReader (dataConnection, ResourceStrings.GetString (4046) + tableName + ResourceStrings.GetString (3981))) {
				while (dataReader.Read ()) {
					LogHelper.Write (this.Logger, 1010000260, dataReader[0].ToString (), dataReader[1].ToString ());
					yield return (dataReader[0].ToString (), dataReader[1].ToString ());
				}
			}
		}
	}

	public virtual IEnumerable<(string name, string value)> GetAll (string type, string filterValue)
	{
		// Caution: this is lazy evaluated. The sequential approach => dataReader.Close() does not apply!
		LogHelper.Write (this.Logger, 1010000270, type, filterValue);
		var tableName = this.GetTableName (type);
		using (var dataConnection = new SQLiteConnection (this.ConnectionString)) {
			LogHelper.Write (this.Logger, 1010000210, this.ConnectionString);
			dataConnection.Open ();
			using (var dataReader = DbConnectionExtensions.ExecuteReader (dataConnection, ResourceStrings.GetString (3875) + tableName + ResourceStrings.GetString (3842),
				ResourceStrings.GetString (4076), filterValue)) {
				while (dataReader.Read ()) {
					LogHelper.Write (this.Logger, 1010000275, dataReader[0].ToString (), dataReader[1].ToString ());
					yield return (dataReader[0].ToString (), dataReader[1].ToString ());
				}
			}
		}
	}

	/// <summary>
	/// Reads three columns per row, with column 0 as the position.
	/// </summary>
	public virtual IEnumerable<(string position, string key, string value)> GetAll (string type)
	{
		// Caution: this is lazy evaluated. The sequential approach => dataReader.Close() does not apply!
		LogHelper.Write (this.Logger, 1010000280, type);
		var tableName = this.GetTableName (type);
		using (var dataConnection = new SQLiteConnection (this.ConnectionString)) {
			LogHelper.Write (this.Logger, 1010000210, this.ConnectionString);
			dataConnection.Open ();
			using (var dataReader = DbConnectionExtensions.ExecuteReader (dataConnection, ResourceStrings.GetString (10081) + tableName + ResourceStrings.GetString (10051))) {
				while (dataReader.Read ()) {
					LogHelper.Write (this.Logger, 1010000290, dataReader[0].ToString (), dataReader[1].ToString (), dataReader[2].ToString ());
					// A position stored as NULL comes back as null rather than an empty string, so
					// callers can tell a missing position from an empty one.
					var position = dataReader[0] == DBNull.Value ? null : dataReader[0].ToString ();
					yield return (position, dataReader[1].ToString (), dataReader[2].ToString ());
				}
			}
		}
	}

	/// <summary>
	/// Returns column 0 of the first matching row only, ignoring any further rows. When no row
	/// matches, buildInitialValue is called and its result is returned; nothing in this method
	/// writes that value to the table.
	/// </summary>
	public virtual string Get (string type, string attribute, string key, Func<string> buildInitialValue)
	{
		LogHelper.Write (this.Logger, 1010000300, type, attribute, key);
		var tableName = this.GetTableName (type);

		using (var dataConnection = new SQLiteConnection (this.ConnectionString)) {
			LogHelper.Write (this.Logger, 1010000210, this.ConnectionString);
			dataConnection.Open ();
			using (var dataReader = DbConnectionExtensions.ExecuteReader (dataConnection, ResourceStrings.GetString (2991) + tableName + ResourceStrings.GetString (2970),
				ResourceStrings.GetString (2657), attribute, ResourceStrings.GetString (2667), key)) {
				if (dataReader.Read ()) {
					LogHelper.Write (this.Logger, 1010000310, dataReader[0].ToString ());
					return dataReader[0].ToString ();
				}
			}
		}

		// Runs only after the connection is disposed, so the callback can open its own connection
		// without one still held here.
		var value = buildInitialValue ();
		LogHelper.Write (this.Logger, 1010000320, value);
		return value;
	}

	/// <summary>
	/// Binds attribute, key and value as three parameters; the affected-row count is logged but not
	/// returned.
	/// </summary>
	public virtual void TryAdd (string type, string attribute, string key, string value)
	{
		LogHelper.Write (this.Logger, 1010000330, type, attribute, key, value);
		var tableName = this.GetTableName (type);

		using (var dataConnection = new SQLiteConnection (this.ConnectionString)) {
			LogHelper.Write (this.Logger, 1010000210, this.ConnectionString);
			dataConnection.Open ();
			var affectedRows = DbConnectionExtensions.ExecuteNonQuery (dataConnection, ResourceStrings.GetString (2610) + tableName + ResourceStrings.GetString (2602),
				ResourceStrings.GetString (2571), attribute, ResourceStrings.GetString (2813), key, ResourceStrings.GetString (2810), value);
			LogHelper.Write (this.Logger, 1010000340, affectedRows);
		}
	}

	/// <summary>
	/// Same shape as TryAdd, with only key and value bound.
	/// </summary>
	public virtual void SaveEntry (string type, string key, string value)
	{
		LogHelper.Write (this.Logger, 1010000350, type, key, value);
		var tableName = this.GetTableName (type);

		using (var dataConnection = new SQLiteConnection (this.ConnectionString)) {
			LogHelper.Write (this.Logger, 1010000210, this.ConnectionString);
			dataConnection.Open ();
			var affectedRows = DbConnectionExtensions.ExecuteNonQuery (dataConnection, ResourceStrings.GetString (2785) + tableName + ResourceStrings.GetString (2259),
				ResourceStrings.GetString (2234), key, ResourceStrings.GetString (2220), value);
			LogHelper.Write (this.Logger, 1010000360, affectedRows);
		}
	}

	public virtual void Delete (string type, string value)
	{
		LogHelper.Write (this.Logger, 1010000370, type, value);
		var tableName = this.GetTableName (type);

		using (var dataConnection = new SQLiteConnection (this.ConnectionString)) {
			LogHelper.Write (this.Logger, 1010000210, this.ConnectionString);
			dataConnection.Open ();
			var affectedRows = DbConnectionExtensions.ExecuteNonQuery (dataConnection, ResourceStrings.GetString (2198) + tableName + ResourceStrings.GetString (14175),
				ResourceStrings.GetString (14129), value);
			LogHelper.Write (this.Logger, 1010000380, affectedRows);
		}
	}

	/// <summary>
	/// The command text is the resource string followed directly by the table name, with no
	/// parameters.
	/// </summary>
	public virtual void Delete (string type)
	{
		LogHelper.Write (this.Logger, 1010000390, type);
		var tableName = this.GetTableName (type);

		using (var dataConnection = new SQLiteConnection (this.ConnectionString)) {
			LogHelper.Write (this.Logger, 1010000210, this.ConnectionString);
			dataConnection.Open ();
			var affectedRows = DbConnectionExtensions.ExecuteNonQuery (dataConnection, ResourceStrings.GetString (14104) + tableName);
			LogHelper.Write (this.Logger, 1010000400, affectedRows);
		}
	}

	/// <summary>
	/// minLogLevel is bound as the enum value, to match the int column that WriteLogEntry stores,
	/// and column 1 is cast back to LogLevel when read.
	/// </summary>
	public virtual IEnumerable<ITimestamped> ReadLogs (DateTime afterTimestamp, LogLevel minLogLevel)
	{
		// Caution: this is lazy evaluated. The sequential approach => dataReader.Close() does not apply!
		LogHelper.Write (this.Logger, 1010000410, DateFormatter.Format (afterTimestamp), minLogLevel.ToString ());

		// Runs when enumeration starts, not when ReadLogs is called.
		this.EnsureInitialized ();
		using (var dataConnection = new SQLiteConnection (this.ConnectionString)) {
			LogHelper.Write (this.Logger, 1010000210, this.ConnectionString);
			dataConnection.Open ();

			var count = 0;
			using (var dataReader = DbConnectionExtensions.ExecuteReader (dataConnection, ResourceStrings.GetString (3399),
				ResourceStrings.GetString (3485), minLogLevel, ResourceStrings.GetString (2994), afterTimestamp)) {
				while (dataReader.Read ()) {
					var log = new MutableLogEntry () {
						Timestamp = dataReader.GetDateTime (0),
						Level = (LogLevel) dataReader.GetInt32 (1),
						EventId = dataReader.GetInt32 (2),
						Message = dataReader.GetString (3)
					};
					yield return log;
					// Counts an entry only when the caller asks for the next one after it.
					count++;
				}
			}
			// Reached only if the caller reads every row; stopping early disposes the reader and
			// connection but skips this count.
			LogHelper.Write (this.Logger, 1010000420, count);
		}
	}

	/// <summary>
	/// Opens no log line of its own before writing, and its failure path writes through Logger
	/// instead of rethrowing, so a caller can log without risking an exception from storage.
	/// </summary>
	public virtual void WriteLogEntry (ITimestamped log)
	{
		try {
			this.EnsureInitialized ();
			using (var dataConnection = new SQLiteConnection (this.ConnectionString)) {
				dataConnection.Open ();
				// The message goes through StringExtensions.Truncate with a limit of 500 before it
				// is bound.
				DbConnectionExtensions.ExecuteNonQuery (dataConnection, ResourceStrings.GetString (14290),
					ResourceStrings.GetString (13927), log.Timestamp,
					ResourceStrings.GetString (13958), (int) log.Level,
					ResourceStrings.GetString (13960), log.EventId,
					ResourceStrings.GetString (13681), StringExtensions.Truncate (log.Message, 500));
			}
		} catch (Exception) {
			// Any exception, including one from EnsureInitialized, ends here, and the entry is not
			// written to the database.
			LogHelper.Write (this.Logger, 1010000440, log.Level.ToString (), log.Message);
		}
	}

	public virtual void RemoveOlderThan (DateTime beforeTimestamp)
	{
		LogHelper.Write (this.Logger, 1010000450, DateFormatter.Format (beforeTimestamp));

		// Ensures the log table exists before the delete, so pruning a fresh database finds the
		// table instead of failing.
		this.EnsureInitialized ();
		using (var dataConnection = new SQLiteConnection (this.ConnectionString)) {
			LogHelper.Write (this.Logger, 1010000210, this.ConnectionString);
			dataConnection.Open ();
			var affectedRows = DbConnectionExtensions.ExecuteNonQuery (dataConnection, ResourceStrings.GetString (13690),
				ResourceStrings.GetString (13643), beforeTimestamp);
			LogHelper.Write (this.Logger, 1010000460, affectedRows);
		}
	}
	#endregion

	#region Instance methods: Internals
	/// <summary>
	/// The first call under syncLock prepares storage and runs CommandParameterBinder on a new
	/// connection; the flag is then set, and later calls only take the lock.
	/// </summary>
	protected virtual void EnsureInitialized ()
	{
		lock (this.syncLock) {
			if (!this.initialized) {
				LogHelper.Write (this.Logger, 1010000470);
				this.PrepareStorage ();

				using (var dataConnection = new SQLiteConnection (this.ConnectionString)) {
					LogHelper.Write (this.Logger, 1010000210, this.ConnectionString);
					dataConnection.Open ();
					this.CommandParameterBinder (dataConnection);
				}
			}
			this.initialized = true;
		}
	}

	/// <summary>
	/// Creates only what is missing: an existing folder or file is left as is, and the attribute
	/// setters run only on ones created here.
	/// </summary>
	protected virtual void PrepareStorage ()
	{
		if (!Directory.Exists (this.DataFolder)) {
			LogHelper.Write (this.Logger, 1010000480, this.DataFolder);
			Directory.CreateDirectory (this.DataFolder);
			DirectoryAttributeSetter.Apply (new DirectoryInfo (this.DataFolder));
		}
		if (!File.Exists (this.DatabasePath)) {
			LogHelper.Write (this.Logger, 1010000490, this.DatabasePath);
			SQLiteConnection.CreateFile (this.DatabasePath);
			FileAttributeSetter.Apply (new FileInfo (this.DatabasePath));
		}
	}

	/// <summary>
	/// Takes the short name and adds the prefix itself. When the prefixed table already exists, it
	/// returns before calling buildInitialValuesList, so seed rows are written only once, when the
	/// table is created.
	/// </summary>
	protected virtual void CreateTable (SQLiteConnection dataConnection, string tableName, Func<IEnumerable<(string internalName, string publicName, string position)>> buildInitialValuesList)
	{
		var fullTableName = this.GetTableName (tableName);
		if (SqliteConnectionExtensions.HasTable (dataConnection, fullTableName)) {
			return;
		}

		LogHelper.Write (this.Logger, 1010000500, fullTableName);
		// Splices MaxNameLength and MaxValueLength (250 each) between resource string parts, so
		// changing a constant alters the column sizes of newly created tables only.
		var cmd = $"{ResourceStrings.GetString (13626)}{fullTableName}{ResourceStrings.GetString (13588)}{ResourceStrings.GetString (13591)}{MaxNameLength}{ResourceStrings.GetString (13569)}{ResourceStrings.GetString (13814)}{MaxValueLength}{ResourceStrings.GetString (13569)}{ResourceStrings.GetString (13819)}{ResourceStrings.GetString (13803)}";
		DbConnectionExtensions.ExecuteNonQuery (dataConnection, cmd);

		// One command and its text are reused for every seed row, with the three parameters bound
		// again on each pass.
		using (var dataCommand = dataConnection.CreateCommand ()) {
			dataCommand.CommandText = ResourceStrings.GetString (13771) + fullTableName + ResourceStrings.GetString (13752);

			foreach (var (internalName, publicName, position) in buildInitialValuesList ()) {
				DbCommandExtensions.AddParameters (dataCommand,
					ResourceStrings.GetString (13423), internalName,
					ResourceStrings.GetString (13323), publicName,
					ResourceStrings.GetString (13552), position);
				dataCommand.ExecuteNonQuery ();
			}
		}
	}

	/// <summary>
	/// Checks for the table named by resource string 13561 and returns if it exists; otherwise runs
	/// two commands in this order on the caller's open connection.
	/// </summary>
	protected virtual void CommandParameterBinder (SQLiteConnection dataConnection)
	{
		if (SqliteConnectionExtensions.HasTable (dataConnection, ResourceStrings.GetString (13561))) {
			return;
		}
		LogHelper.Write (this.Logger, 1010000510);
		DbConnectionExtensions.ExecuteNonQuery (dataConnection, ResourceStrings.GetString (13543));
		DbConnectionExtensions.ExecuteNonQuery (dataConnection, ResourceStrings.GetString (13149));
	}

	/// <summary>
	/// Every table-name lookup goes through this prefix, so a change here would detach the methods
	/// from tables already created.
	/// </summary>
	protected virtual string GetTableName (string type)
	{
		return ResourceStrings.GetString (10107) + type;
	}
	#endregion
}
