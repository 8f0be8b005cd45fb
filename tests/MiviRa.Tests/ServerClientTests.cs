using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using JaldeVik;
using PellaRix;
using Xunit;

// The monitor's server client (LicenseServerClient) against the licence server started from the README command,
// driven as MainViewModel, SettingsViewModel and AboutViewModel drive it. The dongle stand-in holds no key.
public class ServerClientTests : IClassFixture<ServerClientTests.RunningServer>
{
    public class RunningServer : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "elreza-client-" + Guid.NewGuid());
        public readonly int Port;
        private readonly Process server;
        private readonly StringWriter output = new StringWriter();

        public RunningServer()
        {
            RuntimeHelpers.RunClassConstructor(typeof(JsonModelRegistrations).TypeHandle);
            Port = Enumerable.Range(52000, 100).First(IsFree);
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "BackEnd.sln")))
                root = Path.GetDirectoryName(root);

            // README: dotnet run --project 001_ElreZa -- <settings>; the tests' build has built it
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = root, RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var arg in new[] { "run", "--project", "001_ElreZa", "--no-build", "--", "--LicenseServer:PortNumber=" + Port,
                "--LicenseServer:AppDataFolderPath=" + Path.Combine(Folder, "data"), "--IxteNix:LicenseFilesFolderPath=" + Path.Combine(Folder, "legacy") })
                start.ArgumentList.Add(arg);
            server = Process.Start(start);
            server.OutputDataReceived += (s, e) => { lock (output) output.WriteLine(e.Data); };
            server.ErrorDataReceived += (s, e) => { lock (output) output.WriteLine(e.Data); };
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();

            using var http = new HttpClient();
            for (var waited = Stopwatch.StartNew(); ; Thread.Sleep(500))
            {
                try
                {
                    if (http.GetAsync($"http://localhost:{Port}/api1/server").Result.StatusCode == HttpStatusCode.OK)
                        break;
                }
                catch (AggregateException) { }
                if (server.HasExited || waited.Elapsed > TimeSpan.FromMinutes(2))
                {
                    Dispose();
                    lock (output) throw new InvalidOperationException("The licence server did not start:\n" + output);
                }
            }
        }

        private static bool IsFree(int port)
        {
            try
            {
                var listener = new TcpListener(IPAddress.Any, port);
                listener.Start();
                listener.Stop();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            if (!server.HasExited)
                server.Kill(true);
            server.WaitForExit();
            Directory.Delete(Folder, true);
        }
    }

    // The scratch folder of Settings.ini (the monitor's is %ProgramData%\BELLEZA\Rallanex\ElreZa)
    private class ScratchServerConfig : ServerConfig
    {
        public ScratchServerConfig(string dataFolder)
        {
            DataFolder = dataFolder;
        }
    }

    private readonly RunningServer server;

    public ServerClientTests(RunningServer server)
    {
        this.server = server;
    }

    // As MainViewModel joins them: the configuration over Settings.ini, the connection cache, a client per call
    private LicenseClientSettings Connection(string passcode)
    {
        var baseConfig = new ScratchServerConfig(Path.Combine(server.Folder, "monitor-" + Guid.NewGuid()));
        Directory.CreateDirectory(baseConfig.DataFolder);
        var settingsIni = new SettingsStore(baseConfig).LoadSettings(baseConfig.SettingsFilePath);
        settingsIni.PortNumber = server.Port;
        settingsIni.Passcode = passcode;
        new SettingsStore(baseConfig).SaveSettings(baseConfig.SettingsFilePath, settingsIni);

        var configuration = new SettingsServerConfig(baseConfig, new SettingsStore(baseConfig));
        return new LicenseClientSettings(configuration, new SettingsStore(configuration));
    }

    [Fact]
    public void UsageReportListsTheDongleProductsWithNoKey()
    {
        var connection = Connection("licence-controller");

        var report = new LicenseServerClient(connection).GetLicenseInfo(false, true, true, true);

        Assert.Equal("CalviVia", report.Permissions.Single().Title);
        Assert.Equal(new[] { "CalviVia/users", "CalviVia/printers", "CalviVia/outputs" }, report.Rules.Select(r => r.Name));
        Assert.Equal(new[] { LicenseResourceType.User, LicenseResourceType.Printer, LicenseResourceType.EOutput }, report.Rules.Select(r => r.ResourceType));
        Assert.All(report.Rules, r =>
        {
            Assert.Equal(KeyStatus.Failed, r.Resource.KeyStatus);
            Assert.Equal(7, r.Resource.ResultCode);
            Assert.False(r.Resource.IsFlagC);
            Assert.Empty(r.Features);
        });
        var users = report.Rules.First();
        Assert.Equal(new[] { 0 }, users.GetResourcePorts());
        Assert.False(LicenseStatusChecker.HasAvailableLicense(users));

        // the first call got the token with the passcode, and fell back from https to http on the configured port
        Assert.False(string.IsNullOrEmpty(connection.Token));
        var saved = new SettingsStore(connection.ServerConfig).LoadSettings(connection.ServerConfig.SettingsFilePath);
        Assert.Equal(server.Port, saved.PortNumberLastUsed);
        Assert.Equal("http://", saved.ProtocolLastUsed);
    }

    [Fact]
    public void SettingsDialogLoadThenSaveRoundTripsServerProviderAndLegacySettings()
    {
        var client = new LicenseServerClient(Connection("licence-controller"));

        var providerId = client.GetFeatureList(false, false, false).First().Title;
        var serverSettings = (AlviTro.LicenseServerSettings)client.GetDefaultServerSettings();
        var providerSettings = (CalviVia.LicenseProviderSettings)client.GetProviderSettingsByName(providerId);
        var legacySettings = (IxteNix.LicenseLegacyServerSettings)client.GetLegacyProviderSettings();
        Assert.False(client.IsLicenseValid());
        Assert.Equal("CalviVia", providerId);
        Assert.Equal(server.Port, serverSettings.PortNumber);

        serverSettings.PortNumber = server.Port + 1;
        providerSettings.DonglePort = "USB";
        providerSettings.ClientTolerancePeriod = TimeSpan.FromHours(2);
        legacySettings.LicenseFilesFolderPath = Path.Combine(server.Folder, "other");
        client.SetLicenseServerSettings(serverSettings);
        client.SetProviderSettings(providerId, providerSettings);
        client.SetLegacyServerSettings(legacySettings);

        Assert.Equal(server.Port + 1, client.GetDefaultServerSettings().PortNumber);
        var provider = client.GetProviderSettingsByName(providerId);
        Assert.Equal("USB", provider.DonglePort);
        Assert.Equal(TimeSpan.FromHours(2), provider.ClientTolerancePeriod);
        Assert.Equal(legacySettings.LicenseFilesFolderPath, client.GetLegacyProviderSettings().LicenseFilesFolderPath);
        // the defaults stay the configured ones
        Assert.Equal(server.Port, client.GetLicenseServerSettings().PortNumber);
        Assert.Equal("AUTO", client.GetProviderSettings().DonglePort);
        Assert.Equal(Path.Combine(server.Folder, "legacy"), client.GetLegacyServerSettings().LicenseFilesFolderPath);
    }

    [Fact]
    public void ForceCheckInAndSetPermanentOfAnUnknownLockGetTheServersRefusal()
    {
        var client = new LicenseServerClient(Connection("licence-controller"));

        var checkIn = Assert.Throws<Exception>(() => client.RegisterLicenseKey("no-such-lock"));
        Assert.StartsWith("cannot execute command \"api1/licenses/forcecheckin/no-such-lock\"", checkIn.Message);
        Assert.Equal(HttpStatusCode.NotFound, client.LastStatusCode);

        var permanent = Assert.Throws<Exception>(() => client.SetLicenseFlag("no-such-lock", true));
        Assert.StartsWith("cannot execute command \"api1/licenses/setproperty/no-such-lock/Returnable/True\"", permanent.Message);
        Assert.Equal(HttpStatusCode.BadRequest, client.LastStatusCode);
    }

    [Fact]
    public void RefreshImmediateStartAndResourceUpdateReachTheServer()
    {
        var connection = Connection("licence-controller");
        var client = new LicenseServerClient(connection);

        // MainViewModel's refresh: Logout and RestartServer; the token is fetched again with the passcode
        client.Logout();
        Assert.Null(connection.Token);
        client.RestartServer();
        Assert.Equal(HttpStatusCode.OK, client.LastStatusCode);
        Assert.NotNull(connection.Token);

        // MainViewModel's immediate start
        client.SetServerEnabled(true);
        Assert.True(client.GetServerEnabled());

        // AboutViewModel's update of a resource's licence (for an active software key)
        client.SetProviderOption("CalviVia/users", true);
        Assert.Equal(HttpStatusCode.OK, client.LastStatusCode);
    }

    [Fact]
    public void ServerThatStopsAnsweringOnItsOnePortIsReported()
    {
        var connection = Connection("licence-controller");
        var client = new LicenseServerClient(connection);
        Assert.Equal(server.Port, client.GetDefaultServerSettings().PortNumber);

        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        connection.ConfiguredPort = connection.PortNumberLastUsed = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        Assert.Throws<HttpRequestException>(() => client.GetDefaultServerSettings());
    }

    [Fact]
    public void WrongPasscodeInSettingsIniIsReported()
    {
        var client = new LicenseServerClient(Connection("not-the-passcode"));

        var error = Assert.Throws<Exception>(() => client.GetLicenseInfo(false, true, true, true));
        Assert.Equal("server passcode seems to be not set or no longer valid", error.Message);
        Assert.Equal(HttpStatusCode.Unauthorized, client.LastStatusCode);
    }
}
