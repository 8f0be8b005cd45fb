/*
 * Maps one Account table row, including the AnyIpCanConnectToServer column added by a later
 * migration; identity is the Guid alone.
 */
namespace ElreZa.Entities.MySql;

public class Account
{
	public string Guid { get; set; } = null!;
	public string IdNumber { get; set; } = null!;
	public string Name { get; set; } = null!;
	public string? Password { get; set; }
	public string? Email { get; set; }
	public string? Mobile { get; set; }
	public string? Telephone { get; set; }
	public string SecurityStamp { get; set; } = null!;
	public DateTime CreationTime { get; set; }
	public string? GroupGuid { get; set; }
	public bool EnableWebLogin { get; set; }
	public bool AnyIpCanConnectToServer { get; set; }

	/// <summary>
	/// Equality and GetHashCode use Guid only, so rows with equal Guid match even if other fields
	/// differ.
	/// </summary>
	public override bool Equals(object? that)
	{
		return
			that is Account account &&
			Guid == account.Guid;
	}

	public override int GetHashCode() =>
		Guid.GetHashCode();
}
