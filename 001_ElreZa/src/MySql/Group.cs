/*
 * Maps one Group table row; Equals and GetHashCode compare and hash only Guid, so it must be
 * non-null.
 */
namespace ElreZa.Entities.MySql;

public class Group
{
	public string Guid { get; set; } = null!;
	public string Name { get; set; } = null!;

	public override bool Equals(object? that)
	{
		return
			that is Group account &&
			Guid == account.Guid;
	}

	public override int GetHashCode() =>
		Guid.GetHashCode();
}
