using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using PellaRix;
using Xunit;

public class JsonModelTests
{
    static JsonModelTests()
    {
        RuntimeHelpers.RunClassConstructor(typeof(JsonModelRegistry).TypeHandle);
    }

    [Fact]
    public void CheckOutRequestRoundTripsThroughMappedConverter()
    {
        var request = new LicenseResource2
        {
            Owner = new ProductInfo { Name = "WS-01", Version = "25.0", Edition = "Pro" },
            Header = new LicenseInfo4 { Usage = 25, Version = 1, EOutput = 3, Sign = "s1" },
            ResourceType = LicenseResourceType.Printer,
            Key = "block-1",
            Secret = "secret",
            Signature = "session-9",
            Revision = 7,
            Features = new uint[] { 4, 5 },
            MaxSeats = 3,
            Lifetime = 60,
        };

        var back = JsonConvert.DeserializeObject<LicenseResource2>(JsonConvert.SerializeObject(request));

        Assert.Equal("WS-01", back.Owner.Name);
        Assert.Equal("Pro", back.Owner.Edition);
        Assert.Equal(new[] { 25, 1, 3 }, new[] { back.Header.Usage, back.Header.Version, back.Header.EOutput });
        Assert.Equal("s1", back.Header.Sign);
        Assert.Equal(LicenseResourceType.Printer, back.ResourceType);
        Assert.Equal(("block-1", "secret", "session-9"), (back.Key, back.Secret, back.Signature));
        Assert.Equal(7u, back.Revision);
        Assert.Equal(new uint[] { 4, 5 }, back.Features);
        Assert.Equal((3, 60), (back.MaxSeats, back.Lifetime));
    }

    [Fact]
    public void CheckOutAnswerKeepsItsStatusAndSession()
    {
        var answer = new ClientRequest
        {
            Request = new ActivationRequest { Token = "session-9", Version = 2, Flags = 17 },
            Policy = LicenseErrorKind.Unreachable,
            Scope = ErrorKind.LimitReached,
            Timeout = 3,
            Enabled = true,
        };

        var back = JsonConvert.DeserializeObject<ClientRequest>(JsonConvert.SerializeObject(answer));

        Assert.Equal(LicenseErrorKind.Unreachable, back.Policy);
        Assert.Equal(ErrorKind.LimitReached, back.Scope);
        Assert.Equal(("session-9", 2, 17), (back.Request.Token, back.Request.Version, back.Request.Flags));
        Assert.Null(back.Request.Identity);
        Assert.True(back.Enabled);
    }
}
