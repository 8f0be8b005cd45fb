/*
 * Turns ADO.NET data into text: comma-joined column names, rows as tab-joined display strings or
 * CSV lines, and a whole DataTable as CSV. Null and DBNull fields become empty in CSV.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;

public static class DataColumnExtensions
{
	//DataColunm用
	public static string JoinColumnNames(this DataColumnCollection obj)
	{
		StringBuilder ret = new StringBuilder();

		foreach (DataColumn dc in obj)
		{
			if (ret.Length > 0)
				ret.Append(',');
			// Column names are written as they are, without quoting.
			ret.Append(dc.ColumnName);
		}
		return ret.ToString();
	}
}

public static class DataRowExtensions
{
	// DataRow用
	private static string FromDBNullValueCap(object obj)
	{
		if (obj == null) return "";
		if (obj is DBNull) return "";

		var str = obj.ToString();

		// コンマ、ダブルクォーテーションを含んでいたらDoubleQuoteで囲む
		StringBuilder sb = new StringBuilder(str.Length);
		// A value containing a comma or double quote is wrapped in quotes, and each inner quote is
		// doubled, so a"b becomes "a""b".
		var dblquote = str.Contains(',') || str.Contains('"');
		if (dblquote)
			sb.Append('"');

		// ダブルクォーテーションは""で置き換える
		foreach (char c in str)
		{
			sb.Append(c);
			if (c == '"')
				sb.Append(c);
		}

		if (dblquote)
			sb.Append('"');

		return sb.ToString();
	}

	public static string ToDisplayString(this DataRow obj)
	{
		return string.Join("\t", obj.ItemArray.Select(r => r == null ? "" : r.ToString()).ToArray());
	}
	public static string ToCsvLine(this DataRow obj)
	{
		return string.Join(",", obj.ItemArray.Select(DataRowExtensions.FromDBNullValueCap));//ItemArray列挙してて選択してFromDBNullValueCapで値を列にしてカンマ区切り()
	}
}


public static class DataTableExtensions
{
	//改行を含んだ文字列にして返す。""で右辺包んでないので、文字列に改行コードが入ると壊れるので注意
	public static string ToCsvText(this DataTable obj, bool addHeader = true)
	{
		var sb = new StringBuilder();
		if (addHeader)
			sb.Append(obj.Columns.JoinColumnNames()).Append('\n');//obj.Columns.JoinColumnNames()　列をカンマ区切りの文字にして最後に改行入れる

		foreach (DataRow row in obj.Rows)
			sb.Append(row.ToCsvLine()).Append('\n');
		return sb.ToString();
	}
}
