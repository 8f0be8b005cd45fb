/*
 * Keeps the web server's port, HTTPS flag and certificate in a ConfigStore section, using the
 * bound configuration as the fallback for each value. The configuration class carries validated
 * defaults. The effective view takes those three values from storage and everything else straight
 * from configuration. Storage is read when the view is constructed and again on each
 * UpdateSettings call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

using Microsoft.Extensions.Options;

using PellaRix;

public class LicenseServerSettingsProvider : DeferredReportBase, ISettingsStorage
{
	/// <summary>
	/// Serves both as the section given to the base constructor and as the section passed, with
	/// KeySeparator and a key name, to every store call here.
	/// </summary>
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

	/// <summary>
	/// Built only from configuration, ignoring stored values, and without calling EnsureSaved.
	/// </summary>
	public virtual ILicenseServerSettings CreateSettings()
	{
		return new AlviTro.LicenseServerSettings
		{
			PortNumber = Configuration.PortNumber,
			UseHttps = Configuration.UseHttps,
			SslCertificate = Configuration.SslCertificate
		};
	}

	/// <summary>
	/// Each value is read from the store, with a lambda supplying the configured value as the
	/// fallback; for example, with no stored port the configured default 55174 comes back.
	/// </summary>
	public virtual ILicenseServerSettings LoadSettings()
	{
		EnsureSaved();

		return new AlviTro.LicenseServerSettings
		{
			PortNumber = StoreExtensions.GetInt(Store, SettingsSectionName, KeySeparator, PortNumberKey, () => Configuration.PortNumber),
			UseHttps = StoreExtensions.GetBool(Store, SettingsSectionName, KeySeparator, UseHttpsKey, () => Configuration.UseHttps),
			SslCertificate = Store.Get(SettingsSectionName, KeySeparator, SslCertificateKey, () => Configuration.SslCertificate)
		};
	}

	public virtual void SaveSettings(ILicenseServerSettings settings)
	{
		EnsureSaved();

		StoreExtensions.SetInt(Store, SettingsSectionName, KeySeparator, PortNumberKey, settings.PortNumber);
		StoreExtensions.SetBool(Store, SettingsSectionName, KeySeparator, UseHttpsKey, settings.UseHttps);
		Store.TryAdd(SettingsSectionName, KeySeparator, SslCertificateKey, settings.SslCertificate);
	}

	/// <summary>
	/// Returns a single entry that pairs this section with a producer of no records.
	/// </summary>
	protected override IEnumerable<(string, Func<IEnumerable<(string, string, string)>>)> BuildEntries()
	{
		return new (string, Func<IEnumerable<(string, string, string)>>)[]
		{
			(SettingsSectionName, ()=> Enumerable.Empty<(string, string, string)>() )
		};
	}
}

namespace AlviTro
{
	/* LicenseServerConfiguration
	 * Настройки веб-сервера из раздела "LicenseServer".
	 */
	public class LicenseServerConfiguration : ILicenseServerConfiguration
	{
		public const string ConfigurationSection = "LicenseServer";
		/// <summary>
		/// DataAnnotations fills {0} with the member name and {1}, {2} with the Range minimum and
		/// maximum; in the next message {1} is the MinLength length.
		/// </summary>
		private const string ValidationRangeErrorMessage = "LicenseServerConfiguration member {0} is out of range {1}-{2}";
		private const string ValidationMinLengthErrorMessage = "LicenseServerConfiguration member {0} does not rich minimal length {1}";

		/// <summary>
		/// Defaults to a folder under the machine-wide application data directory, and MinLength(1)
		/// rejects an empty string.
		/// </summary>
		[MinLength(1, ErrorMessage = ValidationMinLengthErrorMessage)]
		public string AppDataFolderPath { get; set; } = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"OBTETRA\WebLicenseServer");

		/// <summary>
		/// Accepts any TCP port from 1 to 65535.
		/// </summary>
		[Range(1, 65535, ErrorMessage = ValidationRangeErrorMessage)]
		public int PortNumber { get; set; } = 55174;

		/// <summary>
		/// RangeAttribute parses both bounds as TimeSpan, so valid periods run from one second to
		/// one hour.
		/// </summary>
		[Range(typeof(TimeSpan), "00:00:01", "01:00:00", ErrorMessage = ValidationRangeErrorMessage)]
		public TimeSpan BackgroundProcessingPeriod { get; set; } = TimeSpan.FromSeconds(10);

		[Range(1, 3650, ErrorMessage = ValidationRangeErrorMessage)]
		public int LogDaysPreserved { get; set; } = 7;

		public bool UseHttps { get; set; } = false;

		/// <summary>
		/// Has no default, so it stays null unless the section sets it.
		/// </summary>
		public string SslCertificate { get; set; }
	}

	/* LicenseServerConfigurationEffective
	 * Настройки из конфигурации, перекрытые сохранёнными настройками веб-сервера.
	 */
	public class LicenseServerConfigurationEffective : ILicenseServerConfigurationEffective
	{
		/// <summary>
		/// UpdateSettings runs here so Settings is filled before PortNumber, UseHttps or
		/// SslCertificate read from it; without this call those getters would dereference null.
		/// </summary>
		public LicenseServerConfigurationEffective(IOptions<LicenseServerConfiguration> configuration, ISettingsStorage storage)
		{
			Configuration = configuration.Value;
			Storage = storage;

			UpdateSettings();
		}

		public ILicenseServerConfiguration Configuration { get; }
		public ISettingsStorage Storage { get; }
		public ILicenseServerSettings Settings { get; protected set; }

		public string AppDataFolderPath { get { return Configuration.AppDataFolderPath; } }
		/// <summary>
		/// Port, HTTPS and certificate come from the stored settings, while the folder, period and
		/// log retention come from configuration.
		/// </summary>
		public int PortNumber { get { return Settings.PortNumber; } }
		public TimeSpan BackgroundProcessingPeriod { get { return Configuration.BackgroundProcessingPeriod; } }
		public int LogDaysPreserved { get { return Configuration.LogDaysPreserved; } }
		public bool UseHttps { get { return Settings.UseHttps; } }
		public string SslCertificate { get { return Settings.SslCertificate; } }

		/// <summary>
		/// Reloads from storage, so values saved afterwards are seen only when this is called
		/// again.
		/// </summary>
		public virtual void UpdateSettings()
		{
			Settings = Storage.LoadSettings();
		}
	}
}
