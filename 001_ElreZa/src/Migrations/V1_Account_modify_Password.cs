/*
 * Widens Account.Password from CHAR(64) to CHAR(128); MODIFY restates the column, leaving it
 * nullable.
 */
namespace ElreZa.Migrations.MySql;

public class V1_Account_modify_Password : Migration
{
	public void Execute(Database db)
	{
		db.Execute("""
			ALTER TABLE Account
			MODIFY COLUMN Password CHAR(128) COLLATE utf8_bin
			""");
	}
}
