/*
 * Supplies the configured server settings and the current UTC time as an IExpirable clock. The
 * options constructor also registers the instance as LogHelper.Instance.
 */
using System;

using AlviTro;

using PellaRix;

public class LicenseServerConfigProvider : IExpirable
{
	private readonly ILicenseServerConfiguration configuration;

	public LicenseServerConfigProvider(Microsoft.Extensions.Options.IOptions<LicenseServerConfiguration> configuration)
	{
		this.configuration = configuration.Value;
		LogHelper.Instance = this;
	}

	/// <summary>
	/// Leaves Configuration null and does not register with LogHelper.
	/// </summary>
	public LicenseServerConfigProvider()
	{ }

	public ILicenseServerConfiguration Configuration { get { return this.configuration; } }

	public DateTime CurrentTime { get { return DateTime.UtcNow; } }
}
