/*
 * Loads a licence table from a data file beside the assembly and answers licence lookups against
 * it. Initialize reads the file, transforms its bytes in place, and parses them as DataTable XML
 * into LicenseTable. It must run before Request, because Request queries LicenseTable directly.
 * Request filters rows by five codes, keeps the one with the highest LicenseNo and converts it
 * with ProductSettings.FromDataRow, trying at most one looser query.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Extensions.Logging;

using AlviTro;

using PellaRix;

public class LicenseDataLoader : ILicenseRequester
{
	public LicenseDataLoader(ILogger<LicenseServerLogCategory> logger)
	{
		this.Logger = logger;
	}

	public ILogger Logger { get; }

	public System.Data.DataTable LicenseTable { get; protected set; }

	public virtual void Initialize()
	{
		var path = Path.Combine(TypeExtensions.GetAssemblyDirectory(typeof(LicenseDataLoader)), Constants.LicenseDataFilename);
		LogHelper.LogEvent(this.Logger, 1010000610, path);

		try
		{
			var content = File.ReadAllBytes(path);
			LogHelper.LogEvent(this.Logger, 1010000620, content.Length);

			// Source and destination are the same array, so the file bytes are replaced in place
			// before parsing.
			SignedPayloadVerifier.ScrambleBuffer(content, content, content.Length, true);
			LogHelper.LogEvent(this.Logger, 1010000630);

			using var stream = new MemoryStream(content);
			// Logs at most the first 200 bytes as UTF-8 text.
			LogHelper.LogEvent(this.Logger, 1010000640, Encoding.UTF8.GetString(content.Take(200).ToArray()));
			this.LicenseTable = DataTableDeserializer.Deserialize(stream);
		}
		catch (Exception ex)
		{
			// A read or parse failure is wrapped with the path, and LicenseTable keeps its earlier
			// value, which is null on the first call.
			throw new Exception($"License data loading failed ({path})", ex);
		}
	}

	public ILicenseInfo Request(string customerCode, string productCode, string instanceId, string stationCode, string progNo)
	{
		// Values are escaped so that a single quote stays inside its literal, e.g. O'Brien becomes
		// 'O''Brien'.
		var tableRowFilter =
			$"[{Constants.LicenseDataProductCodeField}]='{EscapeFilterValue(productCode)}'" +
			$" AND [{Constants.LicenseDataCustomerCodeField}]='{EscapeFilterValue(customerCode)}'" +
			$" AND [{Constants.LicenseDataInstanceIdField}]='{EscapeFilterValue(instanceId)}'" +
			$" AND [{Constants.LicenseDataStationCodeField}]='{EscapeFilterValue(stationCode)}'" +
			$" AND [{Constants.LicenseDataProgNumberField}]='{EscapeFilterValue(progNo)}'";
		int step = 0;
		while (step < 2)
		{
			LogHelper.LogEvent(this.Logger, 1010000650, tableRowFilter);
			var tableRows = this.LicenseTable.Select(tableRowFilter);
			if (tableRows.Length != 0)
			{
				// LicenseNo is compared as a string, so "9" ranks above "10".
				var tableRow = tableRows.OrderByDescending(a => (string)a[Constants.LicenseDataLicenseNoField]).FirstOrDefault();
				LogHelper.LogEvent(this.Logger, 1010000660, tableRow.PrettyPrint());
				return ProductSettings.FromDataRow(tableRow);
			}
			// The second query runs only after a first miss, and only when instanceId or progNo is
			// "*".
			if (step != 0 || (instanceId != "*" && progNo != "*"))
				break;
			// Only these three customer codes go on to the looser query, with progNo set to
			// "OBLEVIK-KS". For any other code, step becomes 2 and the increment below ends the
			// loop.
			switch (customerCode)
			{
				case "OBLEVIK-KS":
				case "OBLEVIK-KS1":
				case "OBLEVIK-SB":
					progNo = "OBLEVIK-KS";
					break;
				default:
					step = 2;
					break;
			}
			// The looser filter no longer matches on InstanceId.
			tableRowFilter =
			$"[{Constants.LicenseDataProductCodeField}]='{EscapeFilterValue(productCode)}'" +
			$" AND [{Constants.LicenseDataCustomerCodeField}]='{EscapeFilterValue(customerCode)}'" +
			$" AND [{Constants.LicenseDataStationCodeField}]='{EscapeFilterValue(stationCode)}'" +
			$" AND [{Constants.LicenseDataProgNumberField}]='{EscapeFilterValue(progNo)}'";
			step++;
		}

		LogHelper.LogEvent(this.Logger, 1010000670);

		// Null means no row matched either query.
		return null;
	}

	private static string EscapeFilterValue(string value)
	{
		return value?.Replace("'", "''");
	}
}

namespace AlviTro
{
	/// <summary>
	/// The licence data file beside the server's assembly and the columns that LicenseDataLoader looks rows up by
	/// </summary>
	public static class Constants
	{
		public const string LicenseDataFilename = "LicenseData.dat";
		public const string LicenseDataProductCodeField = "ProductCode";
		public const string LicenseDataCustomerCodeField = "CustomerCode";
		public const string LicenseDataInstanceIdField = "InstanceId";
		public const string LicenseDataStationCodeField = "StationCode";
		public const string LicenseDataProgNumberField = "ProgNumber";
		public const string LicenseDataLicenseNoField = "LicenseNo";
	}
}

/// <summary>
/// Reads a table written by DataTable.WriteXml with its schema
/// </summary>
public static class DataTableDeserializer
{
	public static System.Data.DataTable Deserialize(Stream stream)
	{
		var table = new System.Data.DataTable();
		table.ReadXml(stream);
		return table;
	}

	public static string PrettyPrint(this System.Data.DataRow row)
	{
		return string.Join(", ", row.Table.Columns.Cast<System.Data.DataColumn>().Select(column => $"{column.ColumnName}={row[column]}"));
	}
}
