/*
 * Calls the input rules directly, with no panel, request or provider involved. The rules cover
 * domains, usernames, e-mail addresses, text that may be sent at all, the user@domain account
 * reference, and the joining of a panel release and build into one version string.
 */
using Renrelia.Hostpanel.Plugins.CyberPanel.Domain;

namespace Renrelia.Hostpanel.Plugins.CyberPanel.Tests.Domain;

/// <summary>
/// The rules an input must pass before anything is sent to the panel.
/// </summary>
public sealed class CyberPanelInputRulesTests
{
    /// <summary>
    /// A domain needs at least two labels and no empty label. Hyphens may not start or end a label,
    /// and underscores are refused. No trailing dot is allowed. The last label must be letters of
    /// two or more ("x.io" passes; "a.b" and "host.123" fail). Punycode labels such as
    /// "xn--bcher-kva" pass.
    /// </summary>
    [Theory]
    [InlineData("example.com", true)]
    [InlineData("x.io", true)]
    [InlineData("a.b", false)]
    [InlineData("host.123", false)]
    [InlineData("example.com.", false)]
    [InlineData("a..com", false)]
    [InlineData("localhost", false)]
    [InlineData("-host.com", false)]
    [InlineData("host-.com", false)]
    [InlineData("ex_ample.com", false)]
    [InlineData("xn--bcher-kva.example", true)]
    [InlineData("", false)]
    [InlineData(null, false)]
    public void DomainIsAMultiLabelHostname(string? domain, bool valid)
    {
        Assert.Equal(valid, CyberPanelDomains.IsValid(domain: domain));
    }

    [Fact]
    public void DomainLengthsStopAtTheirLimits()
    {
        // One label may hold 63 characters; a 64th makes the domain invalid.
        Assert.True(CyberPanelDomains.IsValid(domain: new string('a', 63) + ".com"));
        Assert.False(CyberPanelDomains.IsValid(domain: new string('a', 64) + ".com"));

        // Three labels of 63, one of 58, "ab" and four dots make 189 + 58 + 2 + 4 = 253, the
        // longest domain allowed. Adding one character makes 254, which fails.
        string longest = string.Join(".", Enumerable.Repeat(new string('a', 63), 3)) + "." + new string('a', 58) + ".ab";
        Assert.Equal(253, longest.Length);
        Assert.True(CyberPanelDomains.IsValid(domain: longest));
        Assert.False(CyberPanelDomains.IsValid(domain: "a" + longest));
    }

    /// <summary>
    /// A username starts with a lower-case letter, followed by lower-case letters and digits. The
    /// alphabet plus "012345" is 32 characters and passes; one more character fails.
    /// </summary>
    [Theory]
    [InlineData("user1", true)]
    [InlineData("1user", false)]
    [InlineData("User", false)]
    [InlineData("us_er", false)]
    [InlineData("", false)]
    [InlineData("abcdefghijklmnopqrstuvwxyz012345", true)]
    [InlineData("abcdefghijklmnopqrstuvwxyz0123456", false)]
    public void UsernameIsLowerCaseLettersAndDigitsFromALetter(string username, bool valid)
    {
        Assert.Equal(valid, CyberPanelUsernames.IsValid(username: username));
    }

    /// <summary>
    /// Letters, digits and . _ % + - are allowed before the @. A doubled hyphen fails on either
    /// side of the @, and so do non-ASCII letters, spaces, a second @ and an empty part.
    /// </summary>
    [Theory]
    [InlineData("owner@example.com", true)]
    [InlineData("o.w_n%e+r-1@example.com", true)]
    [InlineData("a@b@example.com", false)]
    [InlineData("@example.com", false)]
    [InlineData("owner@", false)]
    [InlineData("ow--ner@example.com", false)]
    [InlineData("owner@ex--ample.com", false)]
    [InlineData("\u00e9@example.com", false)]
    [InlineData("own er@example.com", false)]
    public void EmailIsOneLocalPartAndOneDomain(string email, bool valid)
    {
        Assert.Equal(valid, CyberPanelEmails.IsValid(email: email));
    }

    [Fact]
    public void EmailStopsAtItsLength()
    {
        // "@example.com" is 12 characters, so 242 + 12 = 254 characters pass and 255 fail.
        Assert.True(CyberPanelEmails.IsValid(email: new string('a', 242) + "@example.com"));
        Assert.False(CyberPanelEmails.IsValid(email: new string('a', 243) + "@example.com"));
    }

    /// <summary>
    /// Non-ASCII letters, spaces and an emoji made of a surrogate pair may be sent. Tabs, line
    /// breaks, the C1 control U+0085 and the non-characters U+FFFE and U+FFFF may not.
    /// </summary>
    [Theory]
    [InlineData("Passw0rd!", true)]
    [InlineData("p\u00e4ss \U0001F600", true)]
    [InlineData("", false)]
    [InlineData("tab\there", false)]
    [InlineData("line\nbreak", false)]
    [InlineData("c1\u0085", false)]
    [InlineData("end\uFFFE", false)]
    [InlineData("end\uFFFF", false)]
    public void SendableValuesHoldNoControlOrNonCharacter(string value, bool sendable)
    {
        Assert.Equal(sendable, CyberPanelInputRules.IsSendable(value: value));
    }

    [Fact]
    public void ALoneSurrogateIsNotSendable()
    {
        // Built in code: an attribute cannot carry a lone surrogate.
        Assert.False(CyberPanelInputRules.IsSendable(value: "lone\uD83D"));
        // A high surrogate followed by an ordinary letter is refused, and so is a low surrogate
        // with no high one before it.
        Assert.False(CyberPanelInputRules.IsSendable(value: "lone\uD83Dx"));
        Assert.False(CyberPanelInputRules.IsSendable(value: "\uDE00low"));
    }

    [Fact]
    public void AccountRefParsesWhatItPrints()
    {
        var reference = CyberPanelAccountRef.TryParse(text: "owner1@example.com");

        Assert.Equal(new CyberPanelAccountRef(Username: "owner1", Domain: "example.com"), reference);
        Assert.Equal("owner1@example.com", reference!.Text);
    }

    /// <summary>
    /// A reference is refused when it is null, has no @, has a capital in the username, has a
    /// single-label domain, or has two @ signs.
    /// </summary>
    [Theory]
    [InlineData(null)]
    [InlineData("owner1")]
    [InlineData("Owner1@example.com")]
    [InlineData("owner1@example")]
    [InlineData("owner1@user@example.com")]
    public void AccountRefRefusesWhatItWouldNotPrint(string? text)
    {
        Assert.Null(CyberPanelAccountRef.TryParse(text: text));
    }

    /// <summary>
    /// Release and build are trimmed. A blank or null build gives the release alone. A blank or
    /// null release gives null, whatever the build.
    /// </summary>
    [Theory]
    [InlineData(" 2.3 ", "4", "2.3.4")]
    [InlineData("2.3", " ", "2.3")]
    [InlineData("2.3", null, "2.3")]
    [InlineData(" ", "4", null)]
    [InlineData(null, "4", null)]
    public void VersionJoinsReleaseAndBuild(string? release, string? build, string? expected)
    {
        Assert.Equal(expected, CyberPanelVersions.Format(release: release, build: build));
    }
}
