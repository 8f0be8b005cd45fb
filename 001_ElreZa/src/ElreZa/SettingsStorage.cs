/*
 * Reads and writes individual settings by string key across three stores: web server settings, one
 * named section of the license provider settings, and legacy server settings. Each key is routed
 * to the store that owns it. Reads return the value as text, and writes parse the text into the
 * property's type. A write loads the store's current settings, copies them into a
 * SettingsSnapshot, changes one property and saves the whole snapshot back. CopySetting follows
 * the same load-copy-save pattern, but it takes the new value from the store's own create call.
 */
using System;

using PellaRix;

public class SettingsAccessor
{
	/// <summary>
	/// These key names are shared by GetSetting, SetSetting and CopySetting. A name outside this
	/// list returns an empty string from GetSetting and is ignored by the other two methods.
	/// </summary>
	public const string LicenseFilesFolderPathKey = "LicenseFilesFolderPath";
	public const string DonglePortKey = "DonglePort";
	public const string ClientTolerancePeriodKey = "ClientTolerancePeriod";
	public const string DongleCheckStartupDelayKey = "DongleCheckStartupDelay";
	public const string PortNumberKey = "PortNumber";
	public const string UseHttpsKey = "UseHttps";
	public const string SslCertificateKey = "SslCertificate";
	public const string IsInactiveUserReleaseEnabledKey = "IsInactiveUserReleaseEnabled";
	public const string InactiveUserThresholdKey = "InactiveUserThreshold";
	public const string IsLegacyServerEnabledKey = "IsLegacyServerEnabled";

	/// <summary>
	/// Every provider read and write in this class goes through this one section name.
	/// </summary>
	public const string ProviderSectionName = "CalviVia";

	/// <summary>
	/// Store for the web server fields PortNumber, UseHttps and SslCertificate.
	/// </summary>
	private readonly ISettingsStorage _webServerSettings;
	private readonly ProviderSettingsStorage _licenseProviderSettings;
	/// <summary>
	/// Legacy store, which owns LicenseFilesFolderPath and IsLegacyServerEnabled and keeps a second
	/// copy of ClientTolerancePeriod.
	/// </summary>
	private readonly ILicenseSettingsStore _licenseLegacyServerSettings;

	public SettingsAccessor(ISettingsStorage webServerSettings, ProviderSettingsStorage licenseProviderSettings, ILicenseSettingsStore licenseLegacyServerSettings)
	{
		_webServerSettings = webServerSettings;
		_licenseProviderSettings = licenseProviderSettings;
		_licenseLegacyServerSettings = licenseLegacyServerSettings;
	}

	public ISettingsStorage ServerSettings => _webServerSettings;

	public ProviderSettingsStorage ProviderSettings => _licenseProviderSettings;

	public ILicenseSettingsStore LegacySettings => _licenseLegacyServerSettings;

	/// <summary>
	/// Returns an empty string for an unknown key. Non-string values are turned into text with
	/// ToString, e.g. UseHttps true gives "True" and a five-minute ClientTolerancePeriod gives
	/// "00:05:00".
	/// </summary>
	public string GetSetting(string name)
	{
		// ClientTolerancePeriod is read from the provider store here, even though SetSetting
		// writes it to both stores.
		string retVal = name switch
		{
			LicenseFilesFolderPathKey => _licenseLegacyServerSettings.LoadSettings().LicenseFilesFolderPath,
			DonglePortKey => _licenseProviderSettings.GetSettings(ProviderSectionName).DonglePort,
			ClientTolerancePeriodKey => _licenseProviderSettings.GetSettings(ProviderSectionName).ClientTolerancePeriod.ToString(),
			DongleCheckStartupDelayKey => _licenseProviderSettings.GetSettings(ProviderSectionName).DongleCheckStartupDelay.ToString(),
			PortNumberKey => _webServerSettings.LoadSettings().PortNumber.ToString(),
			UseHttpsKey => _webServerSettings.LoadSettings().UseHttps.ToString(),
			SslCertificateKey => _webServerSettings.LoadSettings().SslCertificate.ToString(),
			IsInactiveUserReleaseEnabledKey => _licenseProviderSettings.GetSettings(ProviderSectionName).IsInactiveUserReleaseEnabled.ToString(),
			InactiveUserThresholdKey => _licenseProviderSettings.GetSettings(ProviderSectionName).InactiveUserThreshold.ToString(),
			IsLegacyServerEnabledKey => _licenseLegacyServerSettings.LoadSettings().IsLegacyServerEnabled.ToString(),
			_ => ""
		};
		return retVal;
	}
	/// <summary>
	/// Sets settings holder property value for given property name.
	/// </summary>
	/// <param name="name">Property name.</param>
	/// <param name="value">Property value.</param>
	public void SetSetting(string name, string value)
	{
		// Parsing happens before each SaveSettings call, so a value that fails to parse throws and
		// leaves that store unchanged.
		switch (name)
		{
			case LicenseFilesFolderPathKey:
				// Whichever SettingsSnapshot constructor is chosen copies only the fields of its
				// own interface; all other fields keep their defaults.
				SettingsSnapshot legacyServerSettingsUpdater1 = new SettingsSnapshot(_licenseLegacyServerSettings.LoadSettings());
				legacyServerSettingsUpdater1.LicenseFilesFolderPath = value;
				_licenseLegacyServerSettings.SaveSettings(legacyServerSettingsUpdater1);
				break;
			case DonglePortKey:
				// DonglePort is stored as the raw text, with no parsing.
				SettingsSnapshot licenseProviderSettingsUpdater1 = new SettingsSnapshot(_licenseProviderSettings.GetSettings(ProviderSectionName));
				licenseProviderSettingsUpdater1.DonglePort = value;
				_licenseProviderSettings.SaveSettings(ProviderSectionName, licenseProviderSettingsUpdater1);
				break;
			case IsInactiveUserReleaseEnabledKey:
				{
					SettingsSnapshot licenseProviderSettingsUpdater4 = new SettingsSnapshot(_licenseProviderSettings.GetSettings(ProviderSectionName));
					// bool.Parse accepts "true" or "false" in any letter case and throws on other
					// text such as "1" or "yes".
					licenseProviderSettingsUpdater4.IsInactiveUserReleaseEnabled = bool.Parse(value);
					_licenseProviderSettings.SaveSettings(ProviderSectionName, licenseProviderSettingsUpdater4);
					break;
				}
			case InactiveUserThresholdKey:
				{
					SettingsSnapshot licenseProviderSettingsUpdater5 = new SettingsSnapshot(_licenseProviderSettings.GetSettings(ProviderSectionName));
					// TimeSpan.Parse expects forms such as "00:10:00" for ten minutes or
					// "1.00:00:00" for one day.
					licenseProviderSettingsUpdater5.InactiveUserThreshold = TimeSpan.Parse(value);
					_licenseProviderSettings.SaveSettings(ProviderSectionName, licenseProviderSettingsUpdater5);
					break;
				}
			case ClientTolerancePeriodKey:
				{
					// The tolerance period lives in both the provider store and the legacy store,
					// so both copies are updated, provider first and then legacy.
					SettingsSnapshot licenseProviderSettingsUpdater2 = new SettingsSnapshot(_licenseProviderSettings.GetSettings(ProviderSectionName));
					licenseProviderSettingsUpdater2.ClientTolerancePeriod = TimeSpan.Parse(value);
					_licenseProviderSettings.SaveSettings(ProviderSectionName, licenseProviderSettingsUpdater2);
					SettingsSnapshot legacyServerSettingsUpdater2 = new SettingsSnapshot(_licenseLegacyServerSettings.LoadSettings());
					legacyServerSettingsUpdater2.ClientTolerancePeriod = TimeSpan.Parse(value);
					_licenseLegacyServerSettings.SaveSettings(legacyServerSettingsUpdater2);
					break;
				}
			case DongleCheckStartupDelayKey:
				{
					SettingsSnapshot licenseProviderSettingsUpdater3 = new SettingsSnapshot(_licenseProviderSettings.GetSettings(ProviderSectionName));
					licenseProviderSettingsUpdater3.DongleCheckStartupDelay = TimeSpan.Parse(value);
					_licenseProviderSettings.SaveSettings(ProviderSectionName, licenseProviderSettingsUpdater3);
					break;
				}
			case PortNumberKey:
				{
					SettingsSnapshot webServerSettingsUpdater1 = new SettingsSnapshot(_webServerSettings.LoadSettings());
					// int.Parse turns "8080" into 8080 and throws on text such as "80a" or on
					// values outside the int range.
					webServerSettingsUpdater1.PortNumber = int.Parse(value);
					_webServerSettings.SaveSettings(webServerSettingsUpdater1);
					break;
				}
			case UseHttpsKey:
				SettingsSnapshot webServerSettingsUpdater2 = new SettingsSnapshot(_webServerSettings.LoadSettings());
				webServerSettingsUpdater2.UseHttps = bool.Parse(value);
				_webServerSettings.SaveSettings(webServerSettingsUpdater2);
				break;
			case SslCertificateKey:
				SettingsSnapshot webServerSettingsUpdater3 = new SettingsSnapshot(_webServerSettings.LoadSettings());
				// The certificate text is stored as given.
				webServerSettingsUpdater3.SslCertificate = value;
				_webServerSettings.SaveSettings(webServerSettingsUpdater3);
				break;
			case IsLegacyServerEnabledKey:
				SettingsSnapshot legacyServerSettingsUpdater3 = new SettingsSnapshot(_licenseLegacyServerSettings.LoadSettings());
				// Unlike the other bool keys, this never throws. Only "true" in any letter case
				// gives true; any other text, including "yes" or null, gives false.
				legacyServerSettingsUpdater3.IsLegacyServerEnabled = String.Compare(value, "True", ignoreCase: true) == 0;
				_licenseLegacyServerSettings.SaveSettings(legacyServerSettingsUpdater3);
				break;
		}
	}
	/// <summary>
	/// Reset settings holder property value for given property name using its corresponding class' old snapshot.
	/// </summary>
	/// <param name="name">Property name.</param>
	public void CopySetting(string name)
	{
		// Each case loads the current settings and overwrites one property with the value from the
		// store's create call (CreateSnapshot, CreateSettingsSnapshot or CreateSettings). It then
		// saves, so all other fields keep their current values.
		switch (name)
		{
			case LicenseFilesFolderPathKey:
				SettingsSnapshot legacyServerSettingsUpdater1 = new SettingsSnapshot(_licenseLegacyServerSettings.LoadSettings());
				legacyServerSettingsUpdater1.LicenseFilesFolderPath = _licenseLegacyServerSettings.CreateSnapshot().LicenseFilesFolderPath;
				_licenseLegacyServerSettings.SaveSettings(legacyServerSettingsUpdater1);
				break;
			case DonglePortKey:
				SettingsSnapshot licenseProviderSettingsUpdater1 = new SettingsSnapshot(_licenseProviderSettings.GetSettings(ProviderSectionName));
				// CreateSettingsSnapshot takes no section name, while the settings it is merged
				// into are read from ProviderSectionName.
				licenseProviderSettingsUpdater1.DonglePort = _licenseProviderSettings.CreateSettingsSnapshot().DonglePort;
				_licenseProviderSettings.SaveSettings(ProviderSectionName, licenseProviderSettingsUpdater1);
				break;
			case IsInactiveUserReleaseEnabledKey:
				{
					SettingsSnapshot licenseProviderSettingsUpdater4 = new SettingsSnapshot(_licenseProviderSettings.GetSettings(ProviderSectionName));
					licenseProviderSettingsUpdater4.IsInactiveUserReleaseEnabled = _licenseProviderSettings.CreateSettingsSnapshot().IsInactiveUserReleaseEnabled;
					_licenseProviderSettings.SaveSettings(ProviderSectionName, licenseProviderSettingsUpdater4);
					break;
				}
			case InactiveUserThresholdKey:
				{
					SettingsSnapshot licenseProviderSettingsUpdater5 = new SettingsSnapshot(_licenseProviderSettings.GetSettings(ProviderSectionName));
					licenseProviderSettingsUpdater5.InactiveUserThreshold = _licenseProviderSettings.CreateSettingsSnapshot().InactiveUserThreshold;
					_licenseProviderSettings.SaveSettings(ProviderSectionName, licenseProviderSettingsUpdater5);
					break;
				}
			case ClientTolerancePeriodKey:
				{
					SettingsSnapshot licenseProviderSettingsUpdater2 = new SettingsSnapshot(_licenseProviderSettings.GetSettings(ProviderSectionName));
					// As in SetSetting, the tolerance period is reset in both the provider store
					// and the legacy store.
					licenseProviderSettingsUpdater2.ClientTolerancePeriod = _licenseProviderSettings.CreateSettingsSnapshot().ClientTolerancePeriod;
					_licenseProviderSettings.SaveSettings(ProviderSectionName, licenseProviderSettingsUpdater2);
					SettingsSnapshot legacyServerSettingsUpdater2 = new SettingsSnapshot(_licenseLegacyServerSettings.LoadSettings());
					legacyServerSettingsUpdater2.ClientTolerancePeriod = _licenseLegacyServerSettings.CreateSnapshot().ClientTolerancePeriod;
					_licenseLegacyServerSettings.SaveSettings(legacyServerSettingsUpdater2);
					break;
				}
			case DongleCheckStartupDelayKey:
				{
					SettingsSnapshot licenseProviderSettingsUpdater3 = new SettingsSnapshot(_licenseProviderSettings.GetSettings(ProviderSectionName));
					licenseProviderSettingsUpdater3.DongleCheckStartupDelay = _licenseProviderSettings.CreateSettingsSnapshot().DongleCheckStartupDelay;
					_licenseProviderSettings.SaveSettings(ProviderSectionName, licenseProviderSettingsUpdater3);
					break;
				}
			case PortNumberKey:
				{
					SettingsSnapshot webServerSettingsUpdater1 = new SettingsSnapshot(_webServerSettings.LoadSettings());
					// Web server values come from CreateSettings, where the other two stores use a
					// snapshot call.
					webServerSettingsUpdater1.PortNumber = _webServerSettings.CreateSettings().PortNumber;
					_webServerSettings.SaveSettings(webServerSettingsUpdater1);
					break;
				}
			case UseHttpsKey:
				SettingsSnapshot webServerSettingsUpdater2 = new SettingsSnapshot(_webServerSettings.LoadSettings());
				webServerSettingsUpdater2.UseHttps = _webServerSettings.CreateSettings().UseHttps;
				_webServerSettings.SaveSettings(webServerSettingsUpdater2);
				break;
			case SslCertificateKey:
				SettingsSnapshot webServerSettingsUpdater3 = new SettingsSnapshot(_webServerSettings.LoadSettings());
				webServerSettingsUpdater3.SslCertificate = _webServerSettings.CreateSettings().SslCertificate;
				_webServerSettings.SaveSettings(webServerSettingsUpdater3);
				break;
			case IsLegacyServerEnabledKey:
				SettingsSnapshot legacyServerSettingsUpdater3 = new SettingsSnapshot(_licenseLegacyServerSettings.LoadSettings());
				legacyServerSettingsUpdater3.IsLegacyServerEnabled = _licenseLegacyServerSettings.CreateSnapshot().IsLegacyServerEnabled;
				_licenseLegacyServerSettings.SaveSettings(legacyServerSettingsUpdater3);
				break;
		}
	}

	/// <summary>
	/// Mutable holder that implements all three settings interfaces, so one type can carry fields
	/// for any of the stores. Which fields are filled depends on the constructor used.
	/// </summary>
	public class SettingsSnapshot : ILicenseServerSettings, ILicenseProviderSettings, ILicenseLegacyServerSettings
	{
		private int portNumber;
		private bool useHttps;
		private string? sSLCertificate;
		private TimeSpan dongleCheckStartupDelay;
		private TimeSpan clientTolerancePeriod;
		private string? donglePort;
		private bool isInactiveUserReleaseEnabled;
		private TimeSpan inactiveUserThreshold;
		private bool isLegacyServerEnabled;
		private string? licenseFilesFolderPath;

		/// <summary>
		/// Copies the web server fields only; provider and legacy fields stay at 0, false, null or
		/// TimeSpan.Zero.
		/// </summary>
		public SettingsSnapshot(ILicenseServerSettings pSettings)
		{
			this.PortNumber = pSettings.PortNumber;
			this.UseHttps = pSettings.UseHttps;
			this.SslCertificate = pSettings.SslCertificate;
		}

		/// <summary>
		/// Copies the five provider fields; the web server fields, IsLegacyServerEnabled and
		/// LicenseFilesFolderPath stay at their defaults.
		/// </summary>
		public SettingsSnapshot(ILicenseProviderSettings pSettings)
		{
			this.DongleCheckStartupDelay = pSettings.DongleCheckStartupDelay;
			this.ClientTolerancePeriod = pSettings.ClientTolerancePeriod;
			this.DonglePort = pSettings.DonglePort;
			this.IsInactiveUserReleaseEnabled = pSettings.IsInactiveUserReleaseEnabled;
			this.InactiveUserThreshold = pSettings.InactiveUserThreshold;
		}

		/// <summary>
		/// Copies the legacy fields, including ClientTolerancePeriod, which also belongs to the
		/// provider interface.
		/// </summary>
		public SettingsSnapshot(ILicenseLegacyServerSettings pSettings)
		{
			this.IsLegacyServerEnabled = pSettings.IsLegacyServerEnabled;
			this.LicenseFilesFolderPath = pSettings.LicenseFilesFolderPath;
			this.ClientTolerancePeriod = pSettings.ClientTolerancePeriod;
		}

		/// <summary>
		/// These properties are plain get/set over the backing fields with no validation, so any
		/// value is accepted, e.g. a negative port.
		/// </summary>
		public int PortNumber
		{
			get => this.portNumber;
			set => this.portNumber = value;
		}

		public bool UseHttps
		{
			get => this.useHttps;
			set => this.useHttps = value;
		}

		public string? SslCertificate
		{
			get => this.sSLCertificate;
			set => this.sSLCertificate = value;
		}

		public TimeSpan DongleCheckStartupDelay
		{
			get => this.dongleCheckStartupDelay;
			set => this.dongleCheckStartupDelay = value;
		}

		public TimeSpan ClientTolerancePeriod
		{
			get => this.clientTolerancePeriod;
			set => this.clientTolerancePeriod = value;
		}

		public string? DonglePort
		{
			get => this.donglePort;
			set => this.donglePort = value;
		}

		public bool IsInactiveUserReleaseEnabled
		{
			get => this.isInactiveUserReleaseEnabled;
			set => this.isInactiveUserReleaseEnabled = value;
		}

		public TimeSpan InactiveUserThreshold
		{
			get => this.inactiveUserThreshold;
			set => this.inactiveUserThreshold = value;
		}

		public bool IsLegacyServerEnabled
		{
			get => this.isLegacyServerEnabled;
			set => this.isLegacyServerEnabled = value;
		}

		public string? LicenseFilesFolderPath
		{
			get => this.licenseFilesFolderPath;
			set => this.licenseFilesFolderPath = value;
		}
	}
}
