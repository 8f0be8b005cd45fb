using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Extensions.Options;

using PellaRix;

public class LicenseServerSettingsProvider : DeferredReportBase, ISettingsStorage
{
	public const string SettingsSectionName = "LicenseServerSettings";

	public const string KeySeparator = "_";
	public const string PortNumberKey = "PortNumber";
	public const string UseHttpsKey = "UseHttps";
	public const string SslCertificateKey = "SslCertificate";

	private readonly ILicenseServerConfiguration configuration;

	public LicenseServerSettingsProvider(ConfigStore store, IOptions<AlviTro.LicenseServerConfiguration> configuration, IExpirable mediator) : base(store, mediator, SettingsSectionName)
	{
		this.configuration = configuration.Value;
	}

	public ILicenseServerConfiguration Configuration => configuration;

	public virtual ILicenseServerSettings CreateSettings()
	{
		return new AlviTro.LicenseServerSettings
		{
			PortNumber = Configuration.PortNumber,
			UseHttps = Configuration.UseHttps,
			SslCertificate = Configuration.SslCertificate
		};
	}

	public virtual ILicenseServerSettings LoadSettings()
	{
		EnsureSaved();

		return new AlviTro.LicenseServerSettings
		{
			PortNumber = Store.Get(SettingsSectionName, KeySeparator, PortNumberKey, () => Configuration.PortNumber),
			UseHttps = Store.Get(SettingsSectionName, KeySeparator, UseHttpsKey, () => Configuration.UseHttps),
			SslCertificate = Store.GetOrCreate(SettingsSectionName, KeySeparator, SslCertificateKey, () => Configuration.SslCertificate)
		};
	}

	public virtual void SaveSettings(ILicenseServerSettings settings)
	{
		EnsureSaved();

		Store.Set(SettingsSectionName, KeySeparator, PortNumberKey, settings.PortNumber);
		Store.Set(SettingsSectionName, KeySeparator, UseHttpsKey, settings.UseHttps);
		Store.InsertEntry(SettingsSectionName, KeySeparator, SslCertificateKey, settings.SslCertificate);
	}

	protected override IEnumerable<(string Name, Func<IEnumerable<(string Key, string Title, string Template)>> Values)> BuildEntries()
	{
		return new[]
		{
			(DefaultPageContributor.RefreshAction, ()=> Enumerable.Empty<(string Key, string Title, string Template)>() )
		};
	}
}
