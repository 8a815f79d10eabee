using Hostpanel.Sdk.Plugins.Enums;
using Renrelia.Hostpanel.Plugins.CyberPanel.Domain;

namespace Renrelia.Hostpanel.Plugins.CyberPanel.Tests.Domain;

/// <summary>
/// How the panel's refusal sentences are read.
/// </summary>
public sealed class CyberPanelRefusalsTests
{
    [Theory]
    [InlineData("You do not have permission to do this.", PanelRefusalReason.Unauthorized)]
    [InlineData("Reached maximum websites limit.", PanelRefusalReason.BookingLimitRefused)]
    [InlineData("Package matching query does not exist.", PanelRefusalReason.PlanUnknown)]
    [InlineData("Blacklisted domain.", PanelRefusalReason.NameRefused)]
    [InlineData("Invalid email address.", PanelRefusalReason.UsernameRefused)]
    [InlineData("Not enough privileges: invalid domain.", PanelRefusalReason.Unauthorized)]
    public void TheFirstMatchingRuleDecides(string sentence, PanelRefusalReason reason)
    {
        Assert.Equal(reason, CyberPanelRefusals.Classify(text: sentence, callerInputs: []));
    }

    [Fact]
    public void AnUnknownOrMissingSentenceHasNoReason()
    {
        Assert.Null(CyberPanelRefusals.Classify(text: "Something else went wrong.", callerInputs: []));
        Assert.Null(CyberPanelRefusals.Classify(text: null, callerInputs: []));
    }

    [Fact]
    public void AnEchoedInputOfFourCharactersOrMoreIsMasked()
    {
        Assert.Null(CyberPanelRefusals.Classify(
            text: "Site invalid domain.com is ready.", callerInputs: ["invalid domain.com"]));
        Assert.Equal(PanelRefusalReason.NameRefused, CyberPanelRefusals.Classify(
            text: "Invalid domain.", callerInputs: ["in", "dom"]));
        Assert.False(CyberPanelRefusals.IsCredentialRejection(
            text: "Site could not authorize access to api.example.com", callerInputs: ["access to api.example.com"]));
    }

    [Theory]
    [InlineData("Could not authorize access to API.")]
    [InlineData("Missing API username.")]
    [InlineData("Two-factor authentication required.")]
    public void CredentialMarkersAreNoRuleOfTheirOwn(string sentence)
    {
        Assert.True(CyberPanelRefusals.IsCredentialRejection(text: sentence, callerInputs: []));
        Assert.Null(CyberPanelRefusals.Classify(text: sentence, callerInputs: []));
    }
}
