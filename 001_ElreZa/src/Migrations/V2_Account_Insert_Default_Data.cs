/*
 * Seeds a TestingEngineer account with a hashed random password and web login disabled; it sets
 * AnyIpCanConnectToServer, so that column's migration must run first.
 */
namespace ElreZa.Migrations.MySql;

public class V2_Account_Insert_Default_Data : Migration
{
	public void Execute(Database db)
	{
		db.InsertInto(
			"Account",
			"Guid", GetRandomString(32),
			"IdNumber", "TestingEngineer",
			"Name", "测试工程师",
			"Password", Sha512(GetRandomString(32)),
			"Email", null,
			"Mobile", null,
			"Telephone", null,
			"SecurityStamp", GetRandomString(32),
			"CreationTime", DateTime.Now,
			"GroupGuid", null,
			"EnableWebLogin", false,
			"AnyIpCanConnectToServer", false
		);
	}
}
