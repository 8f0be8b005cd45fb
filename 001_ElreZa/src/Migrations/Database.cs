using MySqlConnector;

namespace ElreZa.Migrations.MySql;

/// <summary>The database the migrations change, over an open MySQL/MariaDB connection.</summary>
public class Database
{
	private readonly MySqlConnection connection;

	public Database(MySqlConnection connection)
	{
		this.connection = connection;
	}

	public void Execute(string sql)
	{
		using var command = new MySqlCommand(sql, connection);
		command.ExecuteNonQuery();
	}

	/// <summary>Inserts one row: namesAndValues holds column name, value, column name, value, ...; the values go as parameters.</summary>
	public void InsertInto(string table, params object?[] namesAndValues)
	{
		using var command = new MySqlCommand { Connection = connection };
		var names = new List<string>();
		for (var i = 0; i < namesAndValues.Length; i += 2)
		{
			names.Add($"`{namesAndValues[i]}`");
			command.Parameters.AddWithValue($"@p{i / 2}", namesAndValues[i + 1] ?? DBNull.Value);
		}
		command.CommandText = $"INSERT INTO `{table}` ({string.Join(", ", names)}) VALUES ({string.Join(", ", command.Parameters.Select(p => p.ParameterName))})";
		command.ExecuteNonQuery();
	}
}
