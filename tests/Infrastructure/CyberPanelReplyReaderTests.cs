using Renrelia.Hostpanel.Plugins.CyberPanel.Domain.Enums;
using Renrelia.Hostpanel.Plugins.CyberPanel.Domain.Exceptions;
using Renrelia.Hostpanel.Plugins.CyberPanel.Infrastructure;

namespace Renrelia.Hostpanel.Plugins.CyberPanel.Tests.Infrastructure;

/// <summary>
/// How the panel's answers are read.
/// </summary>
public sealed class CyberPanelReplyReaderTests
{
    [Fact]
    public void AnObjectGivesItsScalarFields()
    {
        var reply = CyberPanelReplyReader.Read(
            command: "getUserInfo", httpStatus: 200,
            body: """{"status": 1, "adminStatus": "0", "ok": true, "gone": null, "nested": {"a": 1}}""");

        Assert.Equal(1, reply.Number("status"));
        Assert.Equal(0, reply.Number("adminStatus"));
        Assert.Equal("true", reply.Field("ok"));
        Assert.Null(reply.Field("gone"));
        Assert.Null(reply.Field("nested"));
        Assert.Null(reply.Names);
    }

    [Fact]
    public void ABareListGivesItsNames()
    {
        var reply = CyberPanelReplyReader.Read(command: "listPackage", httpStatus: 200, body: """["Default", {"a": 1}, "Pro"]""");

        Assert.Equal(["Default", "Pro"], reply.Names);
        Assert.Empty(reply.Fields);
    }

    [Theory]
    [InlineData("<html>error</html>")]
    [InlineData("")]
    [InlineData("42")]
    public void AnAnswerThatIsNeitherObjectNorListIsMalformed(string body)
    {
        var exception = Assert.Throws<CyberPanelApiException>(
            () => CyberPanelReplyReader.Read(command: "verifyConn", httpStatus: 200, body: body));

        Assert.Equal(CyberPanelFailureKind.MalformedAnswer, exception.Kind);
    }

    [Fact]
    public void AWebsiteListIsReadWholeOrNotAtAll()
    {
        var websites = CyberPanelReplyReader.ReadWebsites(
            command: "fetchAccountsFromRemoteServer", httpStatus: 200,
            text: """[{"website": "example.com", "package": "Default"}]""");
        Assert.Equal("example.com", Assert.Single(websites).Website);

        foreach (var text in new[] { """[{"website": "example.com"}, null]""", "null", "{}" })
        {
            var exception = Assert.Throws<CyberPanelApiException>(() => CyberPanelReplyReader.ReadWebsites(
                command: "fetchAccountsFromRemoteServer", httpStatus: 200, text: text));
            Assert.Equal(CyberPanelFailureKind.MalformedAnswer, exception.Kind);
        }
    }
}
