/*
 * Adds the non-null AnyIpCanConnectToServer flag that the Account entity and V2 seed row use.
 */
namespace ElreZa.Migrations.MySql;

public class V1_Account_Add_AnyIpCanConnectToServer : Migration
{
	public void Execute(Database db)
	{
		db.Execute("""
			ALTER TABLE Account
			ADD COLUMN AnyIpCanConnectToServer BOOLEAN NOT NULL
			""");
	}
}
