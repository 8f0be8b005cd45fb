/*
 * Creates the Account table and seeds an administrator row with a random Guid and SecurityStamp,
 * local creation time, no group and web login enabled.
 */
namespace ElreZa.Migrations.MySql;

public class V0_Account : Migration
{
	public void Execute(Database db)
	{
		db.Execute("""
			CREATE TABLE Account (
				Guid CHAR(32) COLLATE utf8_bin NOT NULL,
				IdNumber VARCHAR(63) COLLATE utf8_bin NOT NULL,
				Name VARCHAR(63) NOT NULL,
				Password CHAR(64) COLLATE utf8_bin DEFAULT NULL,
				Email VARCHAR(63) COLLATE utf8_bin DEFAULT NULL,
				Mobile VARCHAR(32) COLLATE utf8_bin DEFAULT NULL,
				Telephone VARCHAR(32) COLLATE utf8_bin DEFAULT NULL,
				SecurityStamp CHAR(32) COLLATE utf8_bin NOT NULL,
				CreationTime DATETIME NOT NULL,
				GroupGuid CHAR(32) COLLATE utf8_bin DEFAULT NULL,
				EnableWebLogin BOOLEAN NOT NULL,
				PRIMARY KEY (Guid)
			)
			""");
		// Arguments alternate column name and value; GetRandomString is asked for 32 characters to
		// match the CHAR(32) Guid and SecurityStamp columns.
		db.InsertInto(
			"Account",
			"Guid",
			GetRandomString(32),
			"IdNumber",
			"Admin",
			"Name",
			"管理员",
			"Password",
			"",
			"SecurityStamp",
			GetRandomString(32),
			"CreationTime",
			DateTime.Now,
			"GroupGuid",
			null,
			"EnableWebLogin",
			true
		);
	}
}
