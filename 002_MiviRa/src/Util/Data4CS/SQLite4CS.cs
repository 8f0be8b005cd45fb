/*
 * Checks whether a table with the given name exists by looking it up in sqlite_master, passing the
 * name as a bound parameter.
 */
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using SQLiteConnection = System.Data.SQLite.SQLiteConnection;

public static class SqliteConnectionExtensions
{
	//テーブルが存在するか(SQLiteはinsert時にテーブルが無かったら作成クエリ発行でおｋ)
	static public bool HasTable(this SQLiteConnection obj, string table)
	{
		bool ret = false;

		using (IDbCommand cmd = obj.CreateCommand())
		{
			const string SELECT_SQL = @"select * from sqlite_master where name = @NAME and type = 'table'";
			cmd.CommandText = SELECT_SQL;
			cmd.AddParameter("@NAME", table);
			using (var reader = cmd.ExecuteReader())
			{
				// Any matching row is enough; its contents are not read.
				if (reader.Read())
					ret = true;
			}
		}
		return ret;
	}

}
