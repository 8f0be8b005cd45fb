/*
 * Creates the License table, each row tied to an account through AccountGuid; seven VARCHAR(15)
 * columns hold short strings, ServerSerialNumber may be NULL, AccessToken is fixed CHAR(128), and
 * the License entity mirrors these columns one for one.
 */
namespace ElreZa.Migrations.MySql;

public class V0_License : Migration
{
	public void Execute(Database db)
	{
		db.Execute("""
			CREATE TABLE License (
				Guid CHAR(32) COLLATE utf8_bin NOT NULL,
				AccountGuid CHAR(32) COLLATE utf8_bin NOT NULL,
				ServerSerialNumber VARCHAR(63) COLLATE utf8_bin DEFAULT NULL,
				DataAndIdentity VARCHAR(15) NOT NULL,
				ReportAndScriptExt VARCHAR(15) NOT NULL,
				CurveAndDeviceExt VARCHAR(15) NOT NULL,
				AlarmAndTimingMailer VARCHAR(15) NOT NULL,
				FenritorRpcModbus VARCHAR(15) NOT NULL,
				FenritorRpcObjectServer VARCHAR(15) NOT NULL,
				FenritorView VARCHAR(15) NOT NULL,
				AccessToken CHAR(128) COLLATE utf8_bin NOT NULL,
				IsExpired BOOLEAN NOT NULL,
				UnlockingTime DATETIME NOT NULL,
				CreationTime DATETIME NOT NULL,
				PRIMARY KEY (Guid)
			)
			""");
	}
}
