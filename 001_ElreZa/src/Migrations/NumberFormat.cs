using System.Globalization;

namespace ElreZa.Migrations.MySql;

public static class NumberFormat
{
	/// <summary>The date in digits 0-9 only: yyyyMMdd.</summary>
	public static string Format09(Date date) =>
		date.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
}
