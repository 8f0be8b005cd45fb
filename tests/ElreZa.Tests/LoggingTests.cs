using AlviTro;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Xunit;

public class LoggingTests : IDisposable
{
    private const string CheckOutRefused = "Check-out of {0} refused";

    private readonly string folder = Path.Combine(Path.GetTempPath(), "elreza-" + Guid.NewGuid().ToString("N"));
    private readonly LicenseDatabase database;
    private readonly TestClock clock = new TestClock { CurrentTime = new DateTime(2026, 12, 10, 12, 0, 30, DateTimeKind.Utc) };

    public LoggingTests()
    {
        var configuration = Options.Create(new LicenseServerConfiguration { AppDataFolderPath = folder, PortNumber = 55174 });
        database = new LicenseDatabase(configuration, NullLogger<LicenseServerLogCategory>.Instance);
    }

    public void Dispose()
    {
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void LoggedEventsComeBackFromTheLogStore()
    {
        using var factory = new LoggerFactory();
        factory.AddProvider(new LoggerProvider(database, clock));
        var logger = factory.CreateLogger<LicenseServerLogCategory>();

        LogHelper.Info(logger, 10000010, "Server started on port {0}", 55174);
        LogHelper.Debug(logger, 1010000010);
        LogHelper.Warning(logger, 10000060, CheckOutRefused, "printer");

        var entries = database.ReadLogs(clock.CurrentTime.AddMinutes(-1), LogLevel.Information).ToList();

        Assert.Equal(new[] { (10000010, LogLevel.Information, "Server started on port 55174"), (10000060, LogLevel.Warning, "Check-out of printer refused") },
            entries.Select(entry => (entry.EventId, entry.Level, entry.Message)));
        Assert.All(entries, entry => Assert.Equal(clock.CurrentTime, entry.Timestamp.ToUniversalTime()));
        Assert.Single(database.ReadLogs(clock.CurrentTime.AddMinutes(-1), LogLevel.Warning));
    }

    [Fact]
    public void RulesFireOnTheirLevelAndEventOnceInsideTheirWindow()
    {
        var store = new ActionRuleStore(database, clock);
        store.SaveRule(new WindowsEventLogProvider { Name = "errors", Conditions = new[] { new LogCondition { LogLevel = (int)LogLevel.Error } } });
        store.SaveRule(new SendMailRule { Name = "refused", Recipient = "admin@example.org", Conditions = new[] { new LogCondition { EventId = 10000060, TimeOffset = 1, TimeUnit = "Hour" } } });
        using var factory = new LoggerFactory();
        factory.AddProvider(new NotificationLoggerProvider(store, clock));
        var logger = factory.CreateLogger<LicenseServerLogCategory>();
        DateTime LastExecuted(string key) => store.GetLastExecuted(key, () => DateTime.MinValue);
        const string refusedKey = "refused_10000060_" + CheckOutRefused;
        var firstTime = clock.CurrentTime;

        // never executed: the event rule fires; the level rule does not match a warning
        LogHelper.Warning(logger, 10000060, CheckOutRefused, "printer");
        Assert.Equal(firstTime, LastExecuted(refusedKey));
        Assert.Equal(DateTime.MinValue, LastExecuted("errors_10000060_" + CheckOutRefused));

        // inside the hour after the last execution: no second notification; another event id never matches
        clock.CurrentTime = firstTime.AddMinutes(20);
        LogHelper.Warning(logger, 10000060, CheckOutRefused, "printer");
        LogHelper.Warning(logger, 10000070, CheckOutRefused, "printer");
        Assert.Equal(firstTime, LastExecuted(refusedKey));
        Assert.Equal(DateTime.MinValue, LastExecuted("refused_10000070_" + CheckOutRefused));

        // past the window: fires again; errors fire the level rule each time, as it has no window
        clock.CurrentTime = firstTime.AddHours(1);
        LogHelper.Warning(logger, 10000060, CheckOutRefused, "printer");
        Assert.Equal(clock.CurrentTime, LastExecuted(refusedKey));
        for (int i = 0; i < 2; i++)
        {
            clock.CurrentTime = clock.CurrentTime.AddSeconds(1);
            LogHelper.LogError(logger, new IOException("disk full"), 1010000440);
            Assert.Equal(clock.CurrentTime, LastExecuted("errors_1010000440"));
        }
    }

    [Fact]
    public void UsageLogKeepsTheEntryWhosePurgeDeletesAnExpiredFile()
    {
        var writer = new RollingLogWriter(folder, "usage", "#usage", 60);

        Assert.True(writer.AppendEntry(DateTime.Now.AddDays(-90), "old\n"));
        Assert.True(writer.AppendEntry(DateTime.Now, "new\n"));
        Assert.Equal("#usagenew\n", File.ReadAllText(Assert.Single(Directory.GetFiles(folder))));
    }

    private class TestClock : IExpirable
    {
        public DateTime CurrentTime { get; set; }
    }
}
