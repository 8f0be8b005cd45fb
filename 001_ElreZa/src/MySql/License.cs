/*
 * Maps one License table row; nullable properties match the columns declared NULL, and identity,
 * for Equals and GetHashCode, is the Guid alone.
 */
namespace ElreZa.Entities.MySql;

public class License
{
	public string Guid { get; set; } = null!;
	public string AccountGuid { get; set; } = null!;
	public string? ServerSerialNumber { get; set; }
	public string DataAndIdentity { get; set; } = null!;
	public string ReportAndScriptExt { get; set; } = null!;
	public string CurveAndDeviceExt { get; set; } = null!;
	public string AlarmAndTimingMailer { get; set; } = null!;
	public string FenritorRpcModbus { get; set; } = null!;
	public string FenritorRpcObjectServer { get; set; } = null!;
	public string FenritorView { get; set; } = null!;
	public string AccessToken { get; set; } = null!;
	public bool IsExpired { get; set; }
	public DateTime UnlockingTime { get; set; }
	public DateTime CreationTime { get; set; }

	public override bool Equals(object? obj)
	{
		return
			obj is License license &&
			Guid == license.Guid;
	}

	/// <summary>
	/// Guid must be assigned before hashing: the null! initializer only silences the compiler, and
	/// a null Guid makes this throw.
	/// </summary>
	public override int GetHashCode() =>
		Guid.GetHashCode();
}
