/*
 * Creates the Group table, backtick-quoted because GROUP is a reserved word in MySQL.
 */
namespace ElreZa.Migrations.MySql;

public class V0_Group : Migration
{
	public void Execute(Database db)
	{
		db.Execute("""
			CREATE TABLE `Group` (
				Guid CHAR(32) COLLATE utf8_bin NOT NULL,
				Name VARCHAR(63) NOT NULL,
				PRIMARY KEY (Guid)
			)
			""");
	}
}
