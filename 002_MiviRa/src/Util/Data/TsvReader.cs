/*
 * Reads tab-separated text into a DataTable of string columns named by the first line, stopping at
 * the first empty line or the end of the stream.
 */
using System;
using System.Data;
using System.IO;

public class TsvReader
{
	//タブ区切りのストリームを読み込み、1行目を列名にしたDataTableを返す
	public static DataTable ReadTsv(Stream stream)
	{
		DataTable table = new DataTable();
		try
		{
			// Disposing the reader also closes the caller's stream.
			using (StreamReader reader = new StreamReader(stream))
			{
				string[] columns = reader.ReadLine().Split('\t');
				foreach (string column in columns)
					table.Columns.Add(column, typeof(string));

				string line;
				while (!string.IsNullOrEmpty(line = reader.ReadLine()))
				{
					object[] values = line.Split('\t');
					table.Rows.Add(values);
				}
			}
		}
		catch (Exception ex)
		{
			// Every failure, including an empty stream with no first line, is rethrown with the
			// original as its inner exception.
			throw new Exception("TSVの読み込みに失敗しました。", ex);
		}
		return table;
	}
}
