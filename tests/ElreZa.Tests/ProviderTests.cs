using System.Runtime.CompilerServices;
using AlviTro;
using CalviVia;
using JaldeVik;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using PellaRix;
using Xunit;

public class ProviderTests : IDisposable
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), "elreza-" + Guid.NewGuid().ToString("N"));
    private readonly NullLogger<LicenseServerLogCategory> logger = NullLogger<LicenseServerLogCategory>.Instance;
    private readonly LicenseDatabase database;
    private readonly LicenseServerConfigProvider clock;
    private readonly TestConfiguration configuration;
    private readonly ElvoRixLicenseProvider settings;

    static ProviderTests()
    {
        RuntimeHelpers.RunClassConstructor(typeof(JsonModelRegistry).TypeHandle);
    }

    public ProviderTests()
    {
        var serverConfiguration = Options.Create(new LicenseServerConfiguration { AppDataFolderPath = folder, PortNumber = 55174 });
        database = new LicenseDatabase(serverConfiguration, logger);
        clock = new LicenseServerConfigProvider(serverConfiguration);
        configuration = new TestConfiguration(folder);
        settings = new ElvoRixLicenseProvider(database, Options.Create<LicenseProviderConfiguration>(configuration), clock);
    }

    public void Dispose()
    {
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
    }

    /// <summary>The configuration binding leaves AppDataFolderPath alone; the tests keep the state files in their own folder</summary>
    private class TestConfiguration : LicenseProviderConfiguration
    {
        public TestConfiguration(string folder)
        {
            AppDataFolderPath = folder;
        }
    }

    /// <summary>The licence data table (LicenseDataLoader) comes with the server core: no product data here</summary>
    private class NoLicenseData : ILicenseRequester
    {
        public void Initialize()
        {
        }

        public ILicenseInfo Request(string first, string second, string third, string fourth, string fifth)
        {
            return null;
        }
    }

    private DongleLicenseProvider BuildProvider()
    {
        var rules = new ProductRulesProvider();
        rules.InitializeFromFile(Path.Combine(folder, "rcdata2.bin"), "0", "0", "0");
        var tailorings = new LicenseTailoringProvider();
        tailorings.InitializeFromFile(Path.Combine(folder, "tailornlm"));
        var effective = new LicenseProviderConfigurationEffective(Options.Create<LicenseProviderConfiguration>(configuration), settings);
        return new DongleLicenseProvider(effective, new LockManager(logger), new ValueDictionary(), new LeaseRegistry(logger),
            new LicenseProvider(database, clock), new NoLicenseData(), new ResourceFile(logger), rules, tailorings, settings, clock,
            new PowerStateMonitor(logger), logger);
    }

    private static LicenseResource2 Request(string host, string product = "Designer") => new LicenseResource2
    {
        Owner = new ProductInfo { Name = product, Version = "25.0", Edition = "Pro" },
        Header = new LicenseInfo4 { Usage = 25, Version = 1, EOutput = 3 },
        ResourceType = LicenseResourceType.User,
        Key = host + "\\anna",
        Secret = "cert",
        Revision = 7,
        Features = new uint[] { 7 },
        Lifetime = 0,
    };

    /// <summary>The state that a server saved for one of its seat resources: lock blocks with one client each, last seen two days ago</summary>
    private void SaveLockBlocks(string resourceName, LicenseResourceType type, bool overused, params string[] sessions)
    {
        DateTime seen = DateTime.UtcNow.AddDays(-2);
        var state = new LicenseState3
        {
            ResourceType = type,
            Key = Request("WS-01").Header,
            Rules = sessions.Select((session, index) => new LicenseSummary
            {
                Title = "block-" + session, Version = 0, Level = index + 1, Kind = LicenseMode.Single, Owner = "WS-01", Flags = 7, IsTrial = overused,
                Items = new[]
                {
                    new LicenseSessionState(Request("WS-01").Owner, Request("WS-01").Header)
                    {
                        SessionId = session, Mode = LicenseStatus.Floating, RefCount = 1, Tag = "WS-01\\anna", Label = "cert",
                        CreatedAt = seen, LastChecked = seen, LastSeen = seen,
                    },
                },
            }).ToArray(),
        };
        new LicenseProvider(database, clock).SetResourceState(resourceName, JsonConvert.SerializeObject(state));
    }

    [Fact]
    public void InitializeCreatesTheUserPrinterAndOutputProducts()
    {
        var provider = BuildProvider();

        provider.Initialize();

        Assert.Equal(
            new[] { ("CalviVia/users", LicenseResourceType.User), ("CalviVia/printers", LicenseResourceType.Printer), ("CalviVia/outputs", LicenseResourceType.EOutput) },
            provider.Products.Select(product => (product.ResourceName, product.ResourceKind)));
        Assert.IsType<UserLicense>(provider.Products.ElementAt(0));
        Assert.IsType<PrinterLicense>(provider.Products.ElementAt(1));
        Assert.IsType<OutputLicenseManager>(provider.Products.ElementAt(2));
    }

    [Fact]
    public void CheckOutWhileTheDongleSaysNoKeyIsRefused()
    {
        var provider = BuildProvider();
        provider.Initialize();

        provider.CompleteCheck(true);

        Assert.False(provider.State.IsValid);
        var users = (UserLicense)provider.Products.ElementAt(0);
        var printers = (PrinterLicense)provider.Products.ElementAt(1);
        var outputs = (OutputLicenseManager)provider.Products.ElementAt(2);
        Assert.True(users.CanCheckOut(Request("WS-01")));
        Assert.Null(users.CheckOut(Request("WS-01")));
        Assert.Null(printers.CheckOut(Request("WS-01")));
        Assert.True(users.IsOverLimit(0));
        Assert.Equal(KeyStatus.Failed, ((LicenseData2)users.License).Status);
        Assert.Empty(users.Sessions);
        Assert.Equal(0, provider.Registry.Count);
        Assert.False(outputs.TryConsume(new LicenseDetails { Seats = 1, Version = new ProductInfo { Name = "Designer" } }));
    }

    [Fact]
    public void CompleteCheckCapsTheClientTolerancePeriodAtEightHoursUnlessTailoringAllowsMore()
    {
        settings.SaveSettings("CalviVia", new LicenseProviderSettings { ClientTolerancePeriod = TimeSpan.FromHours(24), DonglePort = "AUTO", InactiveUserThreshold = TimeSpan.FromHours(4) });
        // a tailoring file that asks for the extended period, but is not signed: the provider refuses it
        File.WriteAllText(Path.Combine(folder, "tailornlm"), "{\"Templates\":[{\"Scope\":{\"LicenseID\":\"\"},\"Settings\":{\"Licensing\":{\"ClientTolerancePeriodExtended\":true}}}]}");
        var provider = BuildProvider();
        provider.Initialize();

        provider.CompleteCheck(true);

        Assert.False(provider.IsTolerancePeriodExtended);
        Assert.Equal(TimeSpan.FromHours(8), settings.GetSettings("CalviVia").ClientTolerancePeriod);
    }

    [Fact]
    public void RestoredLockBlockRefusesRequestsItDoesNotHold()
    {
        configuration.DongleCheckStartupDelay = TimeSpan.FromHours(1);
        SaveLockBlocks("CalviVia/users", LicenseResourceType.User, true, "u1");
        SaveLockBlocks("CalviVia/printers", LicenseResourceType.Printer, false, "p1");
        var provider = BuildProvider();
        provider.Initialize();
        var users = (UserLicense)provider.Products.ElementAt(0);
        var printers = (PrinterLicense)provider.Products.ElementAt(1);
        ILicenseSession block = users.GetSessions(0).Single();

        Assert.True(provider.Registry.TryGetSession("u1", out ILicenseSession registered));
        Assert.Same(block, registered);
        Assert.Throws<ForcedCheckInException>(() => users.CheckOutLicense(new LicenseRequest { Region = "u2", Features = new uint[] { 7 } }, block));
        Assert.Throws<ForcedCheckInException>(() => users.CheckOutLicense(new LicenseRequest { Region = "u1", Features = new uint[] { 8 } }, block));
        Assert.Throws<ValidationLicenseException>(() => users.CheckIn(new ProductRequest { Name = "u2" }, block));
        Assert.Throws<ForcedCheckInException>(() => users.UpdateTimestamp(new JsonModel24 { Settings = "u2" }, block));
        Assert.Throws<ValidationLicenseException>(() => users.SetProperty(new ClientInfo { Label = "u1", Email = "Colour", Tag = "red" }, block));
        Assert.Throws<ValidationLicenseException>(() => users.SetProperty(new ClientInfo { Label = "u1", Email = "Returnable", Tag = "maybe" }, block));
        Assert.False(block.IsAllowed(Request("WS-01", "Viewer")));
        Assert.Equal(ExceptionCode.Overuse, Assert.Throws<LicenseDetailException>(() => block.Lookup(Request("WS-01"))).Context);
        Assert.False(printers.GetSessions(0).Single().IsAllowed(Request("WS-02")));
        Assert.True(printers.GetSessions(0).Single().IsAllowed(Request("ws-01")));
    }

    [Fact]
    public void MaintainFreesTheLockBlocksThatRefusedHeartbeatsLeaveButKeepsAReservedSeat()
    {
        configuration.DongleCheckStartupDelay = TimeSpan.FromHours(1);
        SaveLockBlocks("CalviVia/users", LicenseResourceType.User, false, "u1", "u2");
        var provider = BuildProvider();
        provider.Initialize();
        var users = (UserLicense)provider.Products.ElementAt(0);
        ILicenseSession abandoned = provider.Registry.TryGetSession("u1", out var first) ? first : null;
        ILicenseSession reserved = provider.Registry.TryGetSession("u2", out var second) ? second : null;
        foreach (var (block, session) in new[] { (abandoned, "u1"), (reserved, "u2") })
        {
            Assert.Throws<ForcedCheckInException>(() => users.CheckOutLicense(new LicenseRequest { Region = session, Features = new uint[] { 8 } }, block));
        }
        users.SetProperty(new ClientInfo { Label = "u2", Email = "Returnable", Tag = "true" }, reserved);

        provider.CompleteCheck(false);

        Assert.Same(reserved, users.GetSessions(0).Single());
        Assert.Equal(LicenseStatus.Reserved, reserved.Users.Single().Mode);
        Assert.False(provider.Registry.TryGetSession("u1", out _));
        Assert.False(provider.Registry.TryGetSession("u2", out _));
        var saved = JsonConvert.DeserializeObject<LicenseState3>(new LicenseProvider(database, clock).GetResourceState("CalviVia/users"));
        Assert.Equal("block-u2", saved.Rules.Single().Title);
    }

    [Fact]
    public void PrinterStateIsDroppedWhenItsFileCopyDoesNotVerify()
    {
        configuration.DongleCheckStartupDelay = TimeSpan.FromHours(1);
        SaveLockBlocks("CalviVia/printers", LicenseResourceType.Printer, false, "p1");
        string stored = new LicenseProvider(database, clock).GetResourceState("CalviVia/printers");
        new LicenseFileStore(logger).SaveLicense(folder, configuration.RegistryKeyPath, "CalviVia/CalviVia/printers", stored);

        Assert.Single(Initialized().Products.OfType<PrinterLicense>().Single().Slots[0]);

        File.WriteAllText(Path.Combine(folder, "CalviVia", "CalviVia", "printers"), stored.Replace("WS-01", "WS-09"));

        Assert.Empty(Initialized().Products.OfType<PrinterLicense>().Single().Slots[0]);
    }

    [Fact]
    public void OutputUsageIsRecoveredFromItsVerifiedFileCopyWhenTheStoreLostIt()
    {
        DateTime today = DateTime.UtcNow;
        var saved = new LicenseState2(new LicenseInfo4(), new ProductSettings(), new LicenseData2())
        {
            ResourceType = LicenseResourceType.EOutput,
            Terms = new LicenseData(today) { State = KeyStatus.Failed, ErrorCode = 7 },
            RuleIds = new[] { 40, 0, 0, 0, 0, 0, 0 },
            LastCheck = today.ToLocalTime().Date,
        };
        new LicenseFileStore(logger).SaveLicense(folder, configuration.RegistryKeyPath, "CalviVia/CalviVia/outputs", JsonConvert.SerializeObject(saved));

        var outputs = Initialized().Products.OfType<OutputLicenseManager>().Single();

        Assert.True(outputs.IsRestored);
        Assert.Equal(40, outputs.UsageHistory.Sum());
    }

    private DongleLicenseProvider Initialized()
    {
        var provider = BuildProvider();
        provider.Initialize();
        return provider;
    }
}
