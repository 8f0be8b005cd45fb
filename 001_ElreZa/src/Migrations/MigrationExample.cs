using MySqlConnector;

namespace ElreZa.Migrations.MySql;

/// <summary>Example: applies the migrations, in the order of the versions in their names, to the database that the connection string names.</summary>
public static class MigrationExample
{
	public static void ApplyAll(string connectionString)
	{
		using var connection = new MySqlConnection(connectionString);
		connection.Open();
		var db = new Database(connection);
		new V0_Account().Execute(db);
		new V0_Group().Execute(db);
		new V0_License().Execute(db);
		new V1_Account_Add_AnyIpCanConnectToServer().Execute(db);
		new V1_Account_modify_Password().Execute(db);
		new V2_Account_Insert_Default_Data().Execute(db);
		new V3_Group_Insert_Default_Data().Execute(db);
	}
}
