using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// The server as Program and Startup join it (WebApplicationFactory), over a scratch folder, with the JaldeVik stand-in (no key)
/// </summary>
public class ServerHostFixture : WebApplicationFactory<ElreZa.Program>
{
    public string Folder { get; } = Path.Combine(Path.GetTempPath(), "elreza-host-" + Guid.NewGuid().ToString("N"));

    public string LegacyFolder => Path.Combine(Folder, "legacy");

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.ConfigureAppConfiguration(configuration => configuration.AddInMemoryCollection(new Dictionary<string, string>
        {
            ["LicenseServer:AppDataFolderPath"] = Path.Combine(Folder, "data"),
            ["IxteNix:IsLegacyServerEnabled"] = "true",
            ["IxteNix:LicenseFilesFolderPath"] = LegacyFolder,
        }));
    }

    public async Task<string> TokenAsync(string passcode)
    {
        var (status, body) = await SendAsync(HttpMethod.Post, "/api1/token", new JObject { ["Passcode"] = passcode }.ToString(), null);
        return status == HttpStatusCode.OK ? (string)JObject.Parse(body)["token"] : null;
    }

    /// <summary>Sends the body masked as CustomEncryptMiddleware expects and returns the answer unmasked</summary>
    public async Task<(HttpStatusCode, string)> SendAsync(HttpMethod method, string path, string body, string token)
    {
        using var request = new HttpRequestMessage(method, path)
        {
            Content = new StringContent(body == null ? "" : Convert.ToBase64String(Mask(Encoding.UTF8.GetBytes(body), false)), Encoding.UTF8, "application/json")
        };
        if (token != null)
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        using var response = await CreateClient().SendAsync(request);
        var answer = await response.Content.ReadAsStringAsync();
        bool masked = answer.Length > 0 && response.Content.Headers.ContentType?.MediaType != "application/problem+json";
        return (response.StatusCode, masked ? Encoding.UTF8.GetString(Mask(Convert.FromBase64String(answer), true)) : answer);
    }

    private static byte[] Mask(byte[] source, bool decode)
    {
        var target = new byte[source.Length];
        SignedPayloadVerifier.ApplyMasks(target, source, source.Length, decode);
        return target;
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (Directory.Exists(Folder))
            Directory.Delete(Folder, true);
    }
}

public class ServerHostTests : IClassFixture<ServerHostFixture>
{
    private const string Product = "{\"Name\":\"PC1\",\"Version\":\"1.0\",\"Edition\":\"user1\"}";
    private const string CheckOut = "{\"Owner\":" + Product + ",\"Header\":{\"MajorVersion\":25,\"MinorVersion\":0,\"PatchBuild\":0},\"ResourceType\":0,\"Key\":\"k1\",\"Secret\":\"s1\",\"Revision\":1,\"MaxSeats\":1,\"Lifetime\":0}";

    private readonly ServerHostFixture server;

    public ServerHostTests(ServerHostFixture server)
    {
        this.server = server;
    }

    [Fact]
    public async Task TokenGroupFollowsThePasscode()
    {
        Assert.Equal("LicenseClient", new JwtSecurityTokenHandler().ReadJwtToken(await server.TokenAsync("licence-client")).Claims.Single(c => c.Type == "usergroup").Value);
        Assert.Equal("Controller", new JwtSecurityTokenHandler().ReadJwtToken(await server.TokenAsync("licence-controller")).Claims.Single(c => c.Type == "usergroup").Value);
        Assert.Null(await server.TokenAsync("wrong"));
        Assert.Null(await server.TokenAsync(null));

        // without the licence clients' passcode in the settings, a login without passcode gets no token
        var settings = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["Jwt:Key"] = new string('k', 32), ["Passcodes:Controller"] = "licence-controller" }).Build();
        Assert.IsType<Microsoft.AspNetCore.Mvc.UnauthorizedResult>(new ElreZa.Controllers.TokenController(settings).CreateToken(new ElreZa.Models.Security.LoginModel()));
    }

    [Fact]
    public async Task MaskedCheckOutIsRefusedWithoutKey()
    {
        var (status, body) = await server.SendAsync(HttpMethod.Patch, "/api1/licenses/checkout", CheckOut, await server.TokenAsync("licence-client"));

        Assert.Equal(HttpStatusCode.Created, status);
        var answer = JObject.Parse(body);
        Assert.Equal((int)LicenseErrorKind.Unreachable, (int)answer["Policy"]);
        Assert.Equal((int)ErrorKind.Inactive, (int)answer["Scope"]);
        Assert.Equal(HttpStatusCode.Forbidden, (await server.SendAsync(HttpMethod.Patch, "/api1/licenses/checkout", CheckOut, await server.TokenAsync("licence-controller"))).Item1);
        Assert.Equal(HttpStatusCode.Unauthorized, (await server.SendAsync(HttpMethod.Patch, "/api1/licenses/checkout", CheckOut, null)).Item1);
    }

    [Fact]
    public async Task ServerSettingsRoundTrip()
    {
        string admin = await server.TokenAsync("licence-controller");

        Assert.Equal(HttpStatusCode.OK, (await server.SendAsync(HttpMethod.Put, "/api1/server/settings", "{\"portNumber\":58077,\"useHttps\":false,\"sslCertificate\":\"c1\"}", admin)).Item1);
        Assert.Equal(58077, (int)JObject.Parse((await server.SendAsync(HttpMethod.Get, "/api1/server/settings", null, admin)).Item2)["portNumber"]);
        Assert.Equal(HttpStatusCode.OK, (await server.SendAsync(HttpMethod.Delete, "/api1/server/settings", null, admin)).Item1);
        Assert.Equal(55174, (int)JObject.Parse((await server.SendAsync(HttpMethod.Get, "/api1/server/settings", null, admin)).Item2)["portNumber"]);
    }

    [Fact]
    public async Task ProvidersListTheDongleProviderAndItsProducts()
    {
        var (status, body) = await server.SendAsync(HttpMethod.Get, "/api1/licenses/providers?includeResources=true", null, await server.TokenAsync("licence-controller"));

        Assert.Equal(HttpStatusCode.OK, status);
        var provider = (JObject)JArray.Parse(body).Single();
        Assert.Equal("CalviVia", (string)provider["Name"]);
        Assert.Equal(new[] { "CalviVia/users", "CalviVia/printers", "CalviVia/outputs" }, provider["Items"].Select(item => (string)item["Name"]));
    }

    [Fact]
    public async Task ResourceIsFoundByItsEscapedName()
    {
        string admin = await server.TokenAsync("licence-controller");

        var (status, body) = await server.SendAsync(HttpMethod.Get, "/api1/licenses/resources/CalviVia%2Fusers?includeUsages=true", null, admin);
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal("CalviVia/users", (string)JObject.Parse(body)["Name"]);
        Assert.Equal(HttpStatusCode.NotFound, (await server.SendAsync(HttpMethod.Get, "/api1/licenses/resources/nosuch", null, admin)).Item1);
    }

    [Fact]
    public async Task LegacyRequestFileIsAnswered()
    {
        await server.TokenAsync("licence-client");
        string payload = Convert.ToBase64String(Encoding.UTF8.GetBytes(CheckOut));
        File.WriteAllText(Path.Combine(server.LegacyFolder, "licreq_01"), "{\"version\":1,\"method\":\"PATCH\",\"url\":\"/api1/licenses/checkout\",\"payload\":\"" + payload + "\"}");
        string response = Path.Combine(server.LegacyFolder, "licreq_01.rsp");
        for (int i = 0; i < 100 && !File.Exists(response); i++)
            await Task.Delay(100);
        await Task.Delay(100);

        var document = JObject.Parse(File.ReadAllText(response));
        Assert.Equal(200, (int)document["status"]);
        Assert.Equal((int)LicenseErrorKind.Unreachable, (int)JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String((string)document["payload"])))["Policy"]);
        Assert.False(File.Exists(Path.Combine(server.LegacyFolder, "licreq_01")));
    }

    [Fact]
    public async Task ErrorKindsGiveTheirStatusCodes()
    {
        string client = await server.TokenAsync("licence-client");
        string admin = await server.TokenAsync("licence-controller");

        Assert.Equal(HttpStatusCode.NotFound, (await server.SendAsync(HttpMethod.Patch, "/api1/licenses/forcecheckin/nosuch", null, admin)).Item1);
        Assert.Equal(HttpStatusCode.Conflict, (await server.SendAsync(HttpMethod.Patch, "/api1/licenses/updatetimestamp", "{\"Scope\":" + Product + ",\"Settings\":\"nosuch\"}", client)).Item1);
        Assert.Equal(HttpStatusCode.BadRequest, (await server.SendAsync(HttpMethod.Patch, "/api1/licenses/setproperty", "{\"Machine\":" + Product + ",\"Label\":\"nosuch\",\"Email\":\"Returnable\",\"Tag\":\"true\"}", client)).Item1);
        Assert.Equal(HttpStatusCode.NotFound, (await server.SendAsync(HttpMethod.Get, "/api1/licenses/statusPdf", null, admin)).Item1);
    }
}
