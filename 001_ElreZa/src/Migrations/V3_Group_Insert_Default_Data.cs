/*
 * Seeds a single Group row with a random Guid and a fixed name.
 */
namespace ElreZa.Migrations.MySql;

public class V3_Group_Insert_Default_Data : Migration
{
	public void Execute(Database db)
	{
		db.InsertInto(
			"Group",
			"Guid", GetRandomString(32),
			"Name", "测试组"
		);
	}
}
