using ElreZa.Entities.MySql;
using ElreZa.Migrations.MySql;
using MySqlConnector;
using Xunit;

public class MigrationTests
{
	// The MariaDB database that .ci/run creates; ELREZA_MYSQL names another one.
	private static readonly string connectionString = Environment.GetEnvironmentVariable("ELREZA_MYSQL")
		?? "Server=localhost;Database=elreza_test;User ID=elreza;Password=elreza";

	[Fact]
	public void MigrationsAppliedInOrderGiveTheEntitiesTablesAndTheDefaultRows()
	{
		using var connection = new MySqlConnection(connectionString);
		connection.Open();
		new Database(connection).Execute("DROP TABLE IF EXISTS Account, `Group`, License");

		MigrationExample.ApplyAll(connectionString);

		foreach (var entity in new[] { typeof(Account), typeof(Group), typeof(License) })
		{
			var columns = Query(connection, $"SELECT COLUMN_NAME FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = '{entity.Name}'");
			Assert.Equal(entity.GetProperties().Select(p => p.Name).Order(), columns.Order());
		}
		Assert.Equal(
			["Admin 管理员 0 1 0", "TestingEngineer 测试工程师 128 0 0"],
			Query(connection, "SELECT CONCAT_WS(' ', IdNumber, Name, CHAR_LENGTH(Password), EnableWebLogin, AnyIpCanConnectToServer) FROM Account ORDER BY IdNumber"));
		Assert.Equal(["测试组"], Query(connection, "SELECT Name FROM `Group`"));

		// The test account's password is not the same on every database
		var password = TestingEngineerPassword(connection);
		new Database(connection).Execute("DROP TABLE Account, `Group`, License");
		MigrationExample.ApplyAll(connectionString);
		Assert.NotEqual(password, TestingEngineerPassword(connection));
	}

	private static string TestingEngineerPassword(MySqlConnection connection) =>
		Assert.Single(Query(connection, "SELECT Password FROM Account WHERE IdNumber = 'TestingEngineer'"));

	private static List<string> Query(MySqlConnection connection, string sql)
	{
		using var command = new MySqlCommand(sql, connection);
		using var reader = command.ExecuteReader();
		var values = new List<string>();
		while (reader.Read())
		{
			values.Add(reader.GetString(0));
		}
		return values;
	}
}
