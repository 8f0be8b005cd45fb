namespace ElreZa.Migrations.MySql;

/// <summary>A calendar date, as NumberFormat writes it.</summary>
public class Date
{
	public Date(DateTime value)
	{
		Value = value.Date;
	}

	public DateTime Value { get; }
}
