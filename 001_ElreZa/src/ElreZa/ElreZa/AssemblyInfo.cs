using System;

/// <summary>
/// Assembly and product information constants.
/// </summary>
internal class AssemblyInfoConstants
{
	public const String FileVersion = "25.0.0.0";

	public const String AssemblyVersion = "25.0.0.0";

	public const String Company = "Dravenex International";

	public const String ProductVersion = "2025.00.00";

	public const Int32 BuildNumber = 2500;

	public const String Copyright = "© 2025 DRAVENEX Corporation SAS";
}
