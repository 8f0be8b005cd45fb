using System.Runtime.CompilerServices;
using JaldeVik;
using Newtonsoft.Json;
using PellaRix;
using Xunit;

// The monitor's plain rules (MiviRaLib): the server status it reads, the levels and texts it derives,
// the licence report's RTF, its settings file. The views and view models need WPF and run on Windows only.
public class MonitorRulesTests
{
    static MonitorRulesTests()
    {
        RuntimeHelpers.RunClassConstructor(typeof(JsonModelRegistrations).TypeHandle);
    }

    private static LicenseRule PrinterRule(GracePeriodState grace)
    {
        var client = new LicenseRecord4(new ProductInfo { Name = "PC-7", Version = "3.60", Edition = "anna" }, new VersionInfo { Major = 2024, Minor = 1 })
        {
            Name = "lock-1",
            Owner = "srv",
            CreatedAt = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc),
        };
        return new LicenseRule(
            new LicenseDetailInfo { KeyType = KeyType.KeyHasp, KeyStatus = KeyStatus.Active, MaxUsers = 5, AllowedModules = new[] { 5 }, ProductName = "Helikos" },
            new[] { new CacheItem(new[] { client }) { Name = "usage-1", Tag = "\\\\srv\\printer", Hits = 2 } })
        {
            Name = "printers",
            ResourceType = LicenseResourceType.Printer,
            ExtraQuotaLevels = new[] { 5 },
            QuotaLevels = new[] { 1 },
            Regions = new[] { 3, 4 },
            GracePeriod = grace,
        };
    }

    [Fact]
    public void ServerStatusReadsBackWhatItWrites()
    {
        var bundle = new LicenseBundle2(new[] { new ItemList(new[] { PrinterRule(GracePeriodState.Pending) }) { Title = "dongle" } }, new[] { PrinterRule(GracePeriodState.Active) })
        {
            Title = "ElreZa",
        };

        var json = JsonConvert.SerializeObject(bundle);
        var read = JsonConvert.DeserializeObject<LicenseBundle2>(json);

        Assert.Equal("dongle", read.Permissions.Single().Title);
        var rule = read.Rules.Single();
        Assert.Equal(LicenseResourceType.Printer, rule.ResourceType);
        Assert.Equal(GracePeriodState.Active, rule.GracePeriod);
        Assert.Equal(new[] { 3, 4 }, rule.Regions);
        Assert.Equal(KeyStatus.Active, rule.Resource.DetailStatus);
        Assert.Equal(new[] { 5 }, rule.GetResourcePorts());
        var client = rule.Features.Single().Items.Single();
        Assert.Equal("lock-1", client.Name);
        Assert.Equal("anna", client.Address.Edition);
        Assert.Equal("2024.1.0", client.Path.ToString());
        Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc), client.CreatedAt);
        Assert.Equal("\\\\srv\\printer", rule.Features.Single().Tag);
    }

    [Fact]
    public void LicenseRecordPopulatesFromTheKeysItWrites()
    {
        var json = new Newtonsoft.Json.Linq.JObject();
        var written = PrinterRule(GracePeriodState.Pending).Features.Single().Items.Single();
        LicenseRecord4.ToJson(written, json);

        var read = new LicenseRecord4();
        LicenseRecord4.Populate(read, json);

        Assert.Equal(written.Name, read.Name);
        Assert.Equal(written.Owner, read.Owner);
        Assert.Equal(written.Address.Name, read.Address.Name);
        Assert.Equal(written.Path.Major, read.Path.Major);
    }

    [Fact]
    public void CountLevelIsHealthyBelowTheMarginDeadUpToTheLimitWarningAbove()
    {
        Assert.Equal(ActivationState.Healthy, LicenseStatusChecker.GetLicenseCountLevel(5, 20));
        Assert.Equal(ActivationState.Dead, LicenseStatusChecker.GetLicenseCountLevel(18, 20));
        Assert.Equal(ActivationState.Dead, LicenseStatusChecker.GetLicenseCountLevel(20, 20));
        Assert.Equal(ActivationState.Warning, LicenseStatusChecker.GetLicenseCountLevel(21, 20));
    }

    [Fact]
    public void GraceStatusIsGracePeriodOnlyWhileActiveOrExpired()
    {
        Assert.Equal(ActivationState.GracePeriod, PrinterRule(GracePeriodState.Active).GetGraceStatus());
        Assert.Equal(ActivationState.GracePeriod, PrinterRule(GracePeriodState.Expired).GetGraceStatus());
        Assert.Equal(ActivationState.Activated, PrinterRule(GracePeriodState.Extended).GetGraceStatus());
    }

    [Fact]
    public void StatusMessageGivesTheGraceDaysOrTheTimeUntilCompliant()
    {
        var culture = System.Globalization.CultureInfo.InvariantCulture;
        string Text(string key, params object[] args) => string.Format(LocalizedText.GetLocalized(culture, key), args);

        var rule = PrinterRule(GracePeriodState.Active);
        rule.ExpiryDay = (int)TimeSpan.FromDays(2.6).TotalSeconds;
        Assert.Equal(Text(LocalizationStrings.PrinterGracePeriodDays, "3"), rule.GetStatusMessage(culture, false));

        rule.ResourceType = LicenseResourceType.EOutput;
        rule.GracePeriod = GracePeriodState.Extended;
        rule.Flags = (int)new TimeSpan(1, 2, 3, 4).TotalSeconds;
        Assert.Equal(Text(LocalizationStrings.ResourceExpiringShort, "01:02:03:04"), rule.GetStatusMessage(culture, true));

        rule.GracePeriod = GracePeriodState.Expired;
        Assert.Equal(Text(LocalizationStrings.ResourceExpiredLong), rule.GetStatusMessage(culture, false));
        Assert.Contains("3", Text(LocalizationStrings.PrinterGracePeriodDays, "3"));
    }

    [Fact]
    public void ResourcePortsComeFromTheKeyPerResourceAndUsersHaveNone()
    {
        var rule = PrinterRule(GracePeriodState.Pending);
        rule.ResourceType = LicenseResourceType.EOutput;
        rule.Resource.AllowedModules = new[] { 7, 8 };
        Assert.Equal(new[] { 7, 8 }, rule.GetResourcePorts());

        rule.ResourceType = LicenseResourceType.User;
        Assert.Throws<InvalidOperationException>(() => rule.GetResourcePorts());
    }

    [Fact]
    public void ExpiredKeysAreNotTrialsAndRentalDaysCount()
    {
        var key = new LicenseDetailInfo { KeyStatus = KeyStatus.Trial, UsedSeats = 10 };
        Assert.True(LicenseStatusChecker.IsTrialOrFailure(key));
        Assert.False(LicenseStatusChecker.IsExpiredKey(key));

        key.KeyStatus = KeyStatus.ExpiredTrial;
        Assert.True(LicenseStatusChecker.IsExpiredKey(key));

        key.KeyStatus = KeyStatus.Active;
        Assert.True(LicenseStatusChecker.IsExpiredKey(key));
        key.UsedSeats = 46;
        Assert.False(LicenseStatusChecker.IsExpiredKey(key));
    }

    [Fact]
    public void RtfTableHasItsRowsCellsAndEscapedText()
    {
        var document = new DocumentBuilder(PaperKind.A4, PageSizeKind.Standard, LanguageId.EnglishUnitedStates);
        document.DefaultStyle.Font = document.CreateFont("Tahoma");
        var table = document.AddTable(1, 2, 12f);
        table.SetColumnWidth(0, 100);
        table.SetColumnWidth(1, 200);
        table.GetCell(0, 0).AddParagraph().SetText("Key {A}");
        var value = table.GetCell(0, 1).AddParagraph();
        value.SetText("Grüße");
        value.Span.Brush = document.CreateBrush(System.Drawing.Color.Red);

        var rtf = document.Render();

        Assert.StartsWith("{\\rtf1", rtf);
        Assert.EndsWith("}", rtf);
        Assert.Contains("{\\f0\\fnil Tahoma;}", rtf);
        Assert.Contains("\\red255\\green0\\blue0;", rtf);
        Assert.Contains("\\trowd", rtf);
        Assert.Contains("\\cellx2000", rtf);
        Assert.Contains("\\cellx6000", rtf);
        Assert.Contains("Key \\'7bA\\'7d", rtf);
        Assert.Contains("Gr\\'fc\\'dfe", rtf);
        Assert.Contains("\\cf1 ", rtf);
        Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(rtf, @"\\cell(?!x)").Count);
        Assert.Contains("\\row", rtf);
        Assert.Equal(rtf.Count(c => c == '{') - CountEscaped(rtf, '{'), rtf.Count(c => c == '}') - CountEscaped(rtf, '}'));
    }

    private static int CountEscaped(string text, char brace)
    {
        return text.Split("\\'" + ((int)brace).ToString("x2")).Length - 1;
    }

    [Fact]
    public void WithoutALicensedEditionClientsGetNoForceCheckIn()
    {
        // JaldeVik.dll is the stand-in (stubs/JaldeVik): it reports no key
        Assert.False(LicenseChecker.IsLicenseValid);
        Assert.False(LicenseChecker.IsVersionSupported("2025.1"));
    }

    [Fact]
    public void ControllerSettingsRoundTripThroughTheSettingsFile()
    {
        var path = Path.Combine(Path.GetTempPath(), "miviRa-settings-" + Guid.NewGuid() + ".ini");
        try
        {
            var store = new SettingsStore(new ServerConfig());
            var defaults = store.LoadSettings(path);
            Assert.Equal(55174, defaults.PortNumber);
            Assert.Equal("en-US", defaults.LanguageCode);

            defaults.PortNumber = 51100;
            defaults.LanguageCode = "de-DE";
            defaults.CanStopServiceInUse = true;
            store.SaveSettings(path, defaults);

            var read = store.LoadSettings(path);
            Assert.Equal(51100, read.PortNumber);
            Assert.Equal("de-DE", read.LanguageCode);
            Assert.True(read.CanStopServiceInUse);
            Assert.Equal(-1, read.PortNumberLastUsed);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void TimeStampReadsBackWhatItWrites()
    {
        var stamp = new DateTime(2026, 12, 10, 17, 58, 18).ToStampString();
        Assert.Equal(new DateTime(2026, 12, 10, 17, 58, 18), DateTimeExtensions.ParseStamp(stamp));
    }
}
