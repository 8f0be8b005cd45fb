using System.Text;
using ElreZa.Middleware;
using Microsoft.AspNetCore.Http;
using Xunit;

public class MaskedBodyTests
{
    private static byte[] Mask(string text)
    {
        var plain = Encoding.UTF8.GetBytes(text);
        var masked = new byte[plain.Length];
        SignedPayloadVerifier.ApplyMasks(masked, plain, plain.Length, false);
        return masked;
    }

    private static string Unmask(byte[] masked)
    {
        var plain = new byte[masked.Length];
        SignedPayloadVerifier.ApplyMasks(plain, masked, masked.Length, true);
        return Encoding.UTF8.GetString(plain);
    }

    private static async Task<(string seen, string answer)> SendAsync(string path, string body)
    {
        string seen = null;
        var middleware = new CustomEncryptMiddleware(async context =>
        {
            seen = await new StreamReader(context.Request.Body).ReadToEndAsync();
            await context.Response.WriteAsync("{\"Code\":1}");
        });
        var httpContext = new DefaultHttpContext();
        httpContext.Request.Path = path;
        httpContext.Request.Body = new MemoryStream(Encoding.UTF8.GetBytes(body));
        var response = new MemoryStream();
        httpContext.Response.Body = response;

        await middleware.Invoke(httpContext);

        return (seen, Encoding.UTF8.GetString(response.ToArray()));
    }

    [Fact]
    public async Task ApiBodiesArriveUnmaskedAndLeaveMasked()
    {
        var (seen, answer) = await SendAsync("/api1/licenses/checkin", Convert.ToBase64String(Mask("{\"Name\":\"session-9\"}")));

        Assert.Equal("{\"Name\":\"session-9\"}", seen);
        Assert.Equal("{\"Code\":1}", Unmask(Convert.FromBase64String(answer)));
    }

    [Fact]
    public async Task TestRouteIsNotMasked()
    {
        var (seen, answer) = await SendAsync("/api1/server/test", "\"plain\"");

        Assert.Equal("\"plain\"", seen);
        Assert.Equal("{\"Code\":1}", answer);
    }
}
