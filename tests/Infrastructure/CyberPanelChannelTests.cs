using System.Net;
using System.Text;
using Hostpanel.Sdk.Plugins.Provisioning;
using Renrelia.Hostpanel.Plugins.CyberPanel.Domain.Exceptions;
using Renrelia.Hostpanel.Plugins.CyberPanel.Infrastructure;
using Renrelia.Hostpanel.Plugins.CyberPanel.Tests.Support;

namespace Renrelia.Hostpanel.Plugins.CyberPanel.Tests.Infrastructure;

/// <summary>
/// What the channel makes of an answer it cannot use, seen through the package listing.
/// </summary>
public sealed class CyberPanelChannelTests
{
    [Theory]
    [InlineData(HttpStatusCode.Unauthorized, "[]", false, "CredentialsRejected")]
    [InlineData(HttpStatusCode.Forbidden, "[]", false, "AccessDenied")]
    [InlineData(HttpStatusCode.BadGateway, "[]", false, "UnexpectedStatus")]
    [InlineData(HttpStatusCode.OK, "[]", true, "UnexpectedHost")]
    [InlineData(HttpStatusCode.OK, "<html>Bad gateway</html>", false, "MalformedAnswer")]
    public async Task AnUnusableAnswerFailsWithItsKind(HttpStatusCode status, string body, bool fromAnotherHost,
        string kind)
    {
        var elsewhere = new HttpRequestMessage(HttpMethod.Post, "http://elsewhere.test/api/listPackage");
        var exception = await ListPackagesAsync(request => new HttpResponseMessage(status)
        {
            Content = new StringContent(body, Encoding.UTF8, "application/json"),
            RequestMessage = fromAnotherHost ? elsewhere : request,
        });

        Assert.Equal(kind, exception.Kind.ToString());
    }

    [Fact]
    public async Task ABodyPastItsLimitIsNotRead()
    {
        var exception = await ListPackagesAsync(request => new HttpResponseMessage(HttpStatusCode.OK)
        {
            Content = new ByteArrayContent(new byte[CyberPanelChannel.MaxResponseBytes + 1]),
            RequestMessage = request,
        });

        Assert.Equal("ResponseTooLarge", exception.Kind.ToString());
    }

    private static async Task<CyberPanelApiException> ListPackagesAsync(
        Func<HttpRequestMessage, HttpResponseMessage> answer)
    {
        await using var harness = PanelHarness.Answering(answer);
        return await Assert.ThrowsAsync<CyberPanelApiException>(() => harness.Provider.ListPackagesAsync(
            new PanelListPackagesContext(harness.Server), CancellationToken.None));
    }
}
