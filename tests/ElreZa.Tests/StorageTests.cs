using AlviTro;
using CalviVia;
using IxteNix;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using PellaRix;
using Xunit;

public class StorageTests : IDisposable
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), "elreza-" + Guid.NewGuid().ToString("N"));
    private readonly LicenseDatabase database;
    private readonly LicenseServerConfigProvider clock;

    public StorageTests()
    {
        var configuration = Options.Create(new LicenseServerConfiguration { AppDataFolderPath = folder, PortNumber = 55174 });
        database = new LicenseDatabase(configuration, NullLogger<LicenseServerLogCategory>.Instance);
        clock = new LicenseServerConfigProvider(configuration);
    }

    public void Dispose()
    {
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void ServerSettingsAreSavedReadResetAndDeleted()
    {
        var configuration = Options.Create(new LicenseServerConfiguration { AppDataFolderPath = folder, PortNumber = 55174, SslCertificate = "default" });
        var storage = new LicenseServerSettingsProvider(database, configuration, clock);

        storage.SaveSettings(new LicenseServerSettings { PortNumber = 8443, UseHttps = true, SslCertificate = "server.pfx" });
        var effective = new LicenseServerConfigurationEffective(configuration, storage);

        Assert.True(File.Exists(Path.Combine(folder, "AlviTro.sqlite")));
        Assert.Equal((8443, true, "server.pfx"), (effective.PortNumber, effective.UseHttps, effective.SslCertificate));
        Assert.Equal((55174, false, "default"), (storage.CreateSettings().PortNumber, storage.CreateSettings().UseHttps, storage.CreateSettings().SslCertificate));

        storage.Save();
        effective.UpdateSettings();

        Assert.Equal((55174, false, "default"), (effective.PortNumber, effective.UseHttps, effective.SslCertificate));
    }

    [Fact]
    public void ProviderSettingsAreKeptPerProvider()
    {
        var configuration = Options.Create(new LicenseProviderConfiguration());
        var storage = new ElvoRixLicenseProvider(database, configuration, clock);
        var settings = new LicenseProviderSettings
        {
            DongleCheckStartupDelay = TimeSpan.FromMinutes(5),
            ClientTolerancePeriod = TimeSpan.FromHours(2),
            DonglePort = "COM3",
            IsInactiveUserReleaseEnabled = true,
            InactiveUserThreshold = TimeSpan.FromHours(6),
        };

        storage.SaveSettings("CalviVia", settings);
        storage.SaveSettings("Other", new LicenseProviderSettings { DonglePort = "COM9" });
        var effective = new LicenseProviderConfigurationEffective(configuration, storage);

        Assert.Equal(("COM3", TimeSpan.FromHours(2), true), (effective.DonglePort, effective.ClientTolerancePeriod, effective.IsInactiveUserReleaseEnabled));
        Assert.Equal(TimeSpan.FromHours(2), effective.AbandonedLicenseCleanupPeriod);

        storage.Save();
        effective.UpdateSettings();

        Assert.Equal(("AUTO", TimeSpan.Zero, false), (effective.DonglePort, effective.ClientTolerancePeriod, effective.IsInactiveUserReleaseEnabled));
        Assert.Equal("COM9", storage.GetSettings("Other").DonglePort);
        Assert.Equal(TimeSpan.FromSeconds(80), effective.AbandonedLicenseCleanupPeriod);
    }

    [Fact]
    public void LegacySettingsAreSavedReadAndDeleted()
    {
        var configuration = Options.Create(new LicenseLegacyServerConfiguration { LicenseFilesFolderPath = "/srv/licences" });
        var storage = new LegacyServerSettingsStorage(database, configuration, clock);

        storage.SaveSettings(new LicenseLegacyServerSettings { IsLegacyServerEnabled = false, LicenseFilesFolderPath = "/srv/other", ClientTolerancePeriod = TimeSpan.FromMinutes(30) });
        var effective = new LicenseLegacyServerConfigurationEffective(configuration, storage);

        Assert.Equal((false, "/srv/other", TimeSpan.FromMinutes(30)), (effective.IsLegacyServerEnabled, effective.LicenseFilesFolderPath, effective.ClientTolerancePeriod));

        storage.Save();
        effective.UpdateSettings();

        Assert.Equal((true, "/srv/licences", TimeSpan.Zero), (effective.IsLegacyServerEnabled, effective.LicenseFilesFolderPath, effective.ClientTolerancePeriod));
    }

    [Fact]
    public void SettingsAccessorSetsAndCopiesBackEachSetting()
    {
        var accessor = new SettingsAccessor(
            new LicenseServerSettingsProvider(database, Options.Create(new LicenseServerConfiguration { AppDataFolderPath = folder, PortNumber = 55174 }), clock),
            new ElvoRixLicenseProvider(database, Options.Create(new LicenseProviderConfiguration()), clock),
            new LegacyServerSettingsStorage(database, Options.Create(new LicenseLegacyServerConfiguration()), clock));

        accessor.SetSetting(SettingsAccessor.PortNumberKey, "8443");
        accessor.SetSetting(SettingsAccessor.ClientTolerancePeriodKey, "01:30:00");

        Assert.Equal("8443", accessor.GetSetting(SettingsAccessor.PortNumberKey));
        Assert.Equal("01:30:00", accessor.GetSetting(SettingsAccessor.ClientTolerancePeriodKey));
        Assert.Equal(TimeSpan.FromMinutes(90), accessor.LegacySettings.LoadSettings().ClientTolerancePeriod);

        accessor.CopySetting(SettingsAccessor.PortNumberKey);

        Assert.Equal("55174", accessor.GetSetting(SettingsAccessor.PortNumberKey));
    }

    [Fact]
    public void LogEntriesAreReadSinceATimeAndPruned()
    {
        var now = new DateTime(2026, 12, 10, 12, 0, 0);
        database.WriteLogEntry(new MutableLogEntry { Timestamp = now.AddDays(-10), Level = LogLevel.Warning, EventId = 1, Message = "old" });
        database.WriteLogEntry(new MutableLogEntry { Timestamp = now.AddHours(-1), Level = LogLevel.Debug, EventId = 2, Message = "debug" });
        database.WriteLogEntry(new MutableLogEntry { Timestamp = now.AddMinutes(-1), Level = LogLevel.Error, EventId = 3, Message = new string('x', 600) });

        var recent = database.ReadLogs(now.AddDays(-1), LogLevel.Information).ToList();

        var entry = Assert.Single(recent);
        Assert.Equal((3, LogLevel.Error, 500), (entry.EventId, entry.Level, entry.Message.Length));
        Assert.Equal(now.AddMinutes(-1), entry.Timestamp);

        database.RemoveOlderThan(now.AddDays(-1));

        Assert.Equal(new[] { 2, 3 }, database.ReadLogs(DateTime.MinValue, LogLevel.Trace).Select(e => e.EventId));
    }

    [Fact]
    public void RulesAreSavedReadAndStampedWhenExecuted()
    {
        var store = new ActionRuleStore(database, clock);
        var rule = new SendMailRule { Name = "mail", Title = "Licence warnings", Recipient = "admin@example.org", Conditions = new[] { new LogCondition { LogLevel = 3 } } };

        store.SaveRule(rule);
        var executed = new DateTime(2026, 12, 1, 8, 30, 0, DateTimeKind.Utc);
        store.SetLastExecuted("mail_7", executed);

        var read = Assert.IsType<SendMailRule>(store.ParseRule("mail"));
        Assert.Equal(("Licence warnings", "admin@example.org"), (read.Title, read.Recipient));
        Assert.True(read.IsMatch(LogLevel.Warning, 7, DateTime.UtcNow, DateTime.MinValue));
        Assert.Equal("mail", Assert.Single(store.LoadRules()).Name);
        Assert.Equal(executed, store.GetLastExecuted("mail_7", () => DateTime.MinValue));
        Assert.Null(store.ParseRule("none"));
    }

    [Fact]
    public void BackupHashesAreWrittenReadAndCleared()
    {
        var storage = new LegacyLicenseStorage(database, clock);

        storage.WriteBytes(new byte[] { 1, 2, 3 });
        storage.WriteEntry("key_01", new byte[] { 9 });

        Assert.Equal(new byte[] { 1, 2, 3 }, storage.ReadBytes());
        Assert.Equal(new[] { "Hash", "key_01" }, storage.ReadAllEntries().Select(e => e.Item1).OrderBy(k => k, StringComparer.Ordinal));

        storage.ClearStorage();

        Assert.Empty(storage.ReadBytes());
    }
}
