using CalviVia;
using JaldeVik;
using Microsoft.Extensions.Logging.Abstractions;
using PellaRix;
using Xunit;

// LicenseManager writes the machine's one dongle.ini (common application data folder) at every start: the test classes run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DongleTests
{
    private static readonly DateTime Time = new DateTime(2026, 3, 1, 12, 0, 0, DateTimeKind.Utc);

    private class FixedClock : IExpirable
    {
        public DateTime CurrentTime => Time;
    }

    [Fact]
    public void StatusFromTheKeyLessDeviceSaysNoValidKeyAndComparesEqualWhenBuiltAgain()
    {
        var logger = NullLogger<LicenseServerLogCategory>.Instance;
        using var manager = new LicenseManager(new LicenseInteropClient(), new LicenseProviderConfiguration(), null, new ResourceFile(logger), new ProductRulesProvider(), new FixedClock(), logger);

        LicenseData first, second;
        do
        {
            first = manager.BuildLicenseStatus(false, true);
            second = manager.BuildLicenseStatus(false, true);
        }
        while (first.Tag != second.Tag); // Tag is the library's clock in seconds: a tick between the two builds builds them again

        Assert.False(first.IsValid);
        Assert.Equal(KeyStatus.Failed, first.State);
        Assert.Equal(7, first.ErrorCode);
        Assert.Equal(CompareResult.Same, LicenseData.CompareLicenses(second, first));
        Assert.False(LicenseVersionCheck.IsVersionSupported("2026.0"));
    }

    [Fact]
    public void CompareLicensesSaysWhatChangedBetweenTwoStatuses()
    {
        LicenseData Status(Action<LicenseData> change = null)
        {
            var status = new LicenseData(Time) { State = KeyStatus.Failed, ErrorCode = 7, Resources = new[] { 5 }, SelectedResource = 1, Tag = 100 };
            change?.Invoke(status);
            return status;
        }

        Assert.Equal(CompareResult.Same, LicenseData.CompareLicenses(null, null));
        Assert.Equal(CompareResult.Different, LicenseData.CompareLicenses(Status(), null));
        Assert.Equal(CompareResult.Different, LicenseData.CompareLicenses(null, Status()));
        Assert.Equal(CompareResult.Different, LicenseData.CompareLicenses(Status(s => { s.State = KeyStatus.Active; s.ErrorCode = 0; }), Status()));
        Assert.Equal(CompareResult.Different, LicenseData.CompareLicenses(Status(s => s.Edition = 12), Status()));
        Assert.Equal(CompareResult.ResourcesChanged, LicenseData.CompareLicenses(Status(s => s.Resources = new[] { 6 }), Status()));
        Assert.Equal(CompareResult.StateChanged, LicenseData.CompareLicenses(Status(s => s.ErrorCode = 108), Status()));
        Assert.Equal(CompareResult.DetailsChanged, LicenseData.CompareLicenses(Status(s => s.IssuedAt = Time.AddSeconds(30)), Status()));
        Assert.Equal(CompareResult.DetailsChanged, LicenseData.CompareLicenses(Status(s => s.Tag = 101), Status()));
    }
}
