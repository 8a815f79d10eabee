/*
 * Checks the branches that refuse a job or report it as not found. Input that can never succeed is
 * refused before any request is sent. The panel's own refusals are mapped to refusal reasons. An
 * administrator's account is turned away. Unknown or unreadable account references give NotFound,
 * or AlreadyDone for a terminate. A server row with no host or no token is refused, or reported
 * unreachable. The harness's Requests count shows what was never sent.
 */
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.CyberPanel.Tests.Support;

namespace Renrelia.Hostpanel.Plugins.CyberPanel.Tests.Application;

/// <summary>
/// The branches the jobs rest on: what is refused, where, and what is never sent.
/// </summary>
public sealed class CyberPanelRefusalTests
{
    private static readonly CancellationToken None = CancellationToken.None;

    /// <summary>
    /// Each row breaks one rule and keeps the rest valid. A Reseller level and a doubled @ in the
    /// e-mail are both refused as DestinationRejected. An underscore and capital in the username
    /// give InvalidUsername. A line break in the password gives WeakPassword. A trailing dot on the
    /// domain gives InvalidDomain.
    /// </summary>
    [Theory]
    [InlineData(PanelAccountLevel.Reseller, "alice", "Passw0rd!", "alice@example.com", "alice.example.com",
        PanelRefusalReason.DestinationRejected)]
    [InlineData(PanelAccountLevel.Customer, "Bad_User", "Passw0rd!", "alice@example.com", "alice.example.com",
        PanelRefusalReason.InvalidUsername)]
    [InlineData(PanelAccountLevel.Customer, "alice", "Pass\nw0rd", "alice@example.com", "alice.example.com",
        PanelRefusalReason.WeakPassword)]
    [InlineData(PanelAccountLevel.Customer, "alice", "Passw0rd!", "alice@example.com", "alice.example.com.",
        PanelRefusalReason.InvalidDomain)]
    [InlineData(PanelAccountLevel.Customer, "alice", "Passw0rd!", "alice@@example.com", "alice.example.com",
        PanelRefusalReason.DestinationRejected)]
    public async Task ACreateThatCanNeverSucceedSendsNothing(PanelAccountLevel level, string username,
        string password, string email, string domain, PanelRefusalReason reason)
    {
        await using var harness = await PanelHarness.StartAsync();

        var result = await harness.Provider.CreateAccountAsync(harness.CreateContext(
            username: username, password: password, email: email, domain: domain, level: level), None);

        Assert.Equal(PanelCreateResult.Refused(reason), result);
        // No request at all, so these checks run before the package listing is fetched.
        Assert.Equal(0, harness.Requests);
    }

    [Fact]
    public async Task AnUnknownPackageIsRefused()
    {
        await using var harness = await PanelHarness.StartAsync();

        // "basic" differs from the panel's "Basic" only in case, and the create still fails, so
        // package names are matched with case kept.
        var created = await harness.Provider.CreateAccountAsync(harness.CreateContext(package: "basic"), None);
        // A real account is made next, so the package change has a website to act on.
        await harness.CreateAsync();
        var changed = await harness.Provider.ChangePackageAsync(
            new PanelChangePackageContext(harness.Server, harness.Service(), new PanelPackageDetails("Gold")), None);

        // The create finds no such name in the listing; the change hears it from the panel.
        Assert.Equal(PanelCreateResult.Refused(PanelRefusalReason.PackageNotFound), created);
        // This refusal comes from the panel, whose reply ("Package matching query does not exist")
        // is reported as PlanUnknown. A package the create cannot find in the listing is reported
        // as PackageNotFound instead.
        Assert.Equal(PanelActionResult.Refused(PanelRefusalReason.PlanUnknown), changed);
        // The refused change leaves the site on its old package.
        Assert.Equal("Basic", harness.Panel.FindWebsite(domain: "alice.example.com")!.Package);
    }

    [Fact]
    public async Task ADomainHeldByAnotherAccountIsNotTaken()
    {
        await using var harness = await PanelHarness.StartAsync();
        await harness.CreateAsync();

        // This create asks for the domain already held by the first account, under a different
        // username.
        var result = await harness.CreateAsync(username: "bob");

        Assert.Equal(PanelCreateResult.Refused(PanelRefusalReason.InvalidDomain), result);
        // The refused create leaves no user behind.
        Assert.Null(harness.Panel.FindUser(username: "bob"));
    }

    [Fact]
    public async Task AnAdministratorsAccountIsTurnedAway()
    {
        await using var harness = await PanelHarness.StartAsync();
        await harness.CreateAsync();
        // The reference pairs the administrator's name with a domain that does exist, so only the
        // administrator check can stop these jobs.
        var service = harness.Service(reference: $"{PanelHarness.Admin}@alice.example.com");

        var created = await harness.CreateAsync(username: PanelHarness.Admin, domain: "admin.example.com");
        var suspended = await harness.Provider.SuspendAccountAsync(new PanelSuspendContext(harness.Server, service), None);
        var login = await harness.Provider.GetLoginDetailsAsync(new PanelAccountContext(harness.Server, service), None);
        var terminated = await harness.Provider.TerminateAccountAsync(
            new PanelTerminateContext(harness.Server, service), None);

        // Each job turns the administrator away in its own way. The create reports
        // InvalidUsername, suspend and login report UsernameRefused, and terminate reports
        // DestinationRejected.
        Assert.Equal(PanelCreateResult.Refused(PanelRefusalReason.InvalidUsername), created);
        Assert.Equal(PanelActionResult.Refused(PanelRefusalReason.UsernameRefused), suspended);
        Assert.Equal(ValueResult<PanelLoginDetails, PanelRefusalReason>.Refused(PanelRefusalReason.UsernameRefused),
            login);
        Assert.Equal(PanelActionResult.Refused(PanelRefusalReason.DestinationRejected), terminated);
        // Neither the existing site nor the administrator user was changed.
        Assert.False(harness.Panel.FindWebsite(domain: "alice.example.com")!.Suspended);
        Assert.NotNull(harness.Panel.FindUser(username: PanelHarness.Admin));
    }

    [Fact]
    public async Task AnUnknownReferenceIsNotFound()
    {
        await using var harness = await PanelHarness.StartAsync();
        await harness.CreateAsync();
        // "not a reference" has no @, so it cannot be read as user@domain.
        var missing = harness.Service(reference: "carol@carol.example.com");
        var unreadable = harness.Service(reference: "not a reference");

        var login = await harness.Provider.GetLoginDetailsAsync(new PanelAccountContext(harness.Server, missing), None);
        var password = await harness.Provider.ChangePasswordAsync(
            new PanelChangePasswordContext(harness.Server, missing, "N3wPassw0rd"), None);
        // Alice's user, but not the site of the reference.
        var notHers = await harness.Provider.SuspendAccountAsync(
            new PanelSuspendContext(harness.Server, harness.Service(reference: "alice@other.example.com")), None);
        // The count is taken after the three lookups, so the check below covers only the two jobs
        // with the unreadable reference.
        var requests = harness.Requests;
        var unreadableSuspend = await harness.Provider.SuspendAccountAsync(
            new PanelSuspendContext(harness.Server, unreadable), None);
        var unreadableTerminate = await harness.Provider.TerminateAccountAsync(
            new PanelTerminateContext(harness.Server, unreadable), None);

        Assert.Equal(ValueResult<PanelLoginDetails, PanelRefusalReason>.NotFound(), login);
        Assert.Equal(PanelActionResult.NotFound(), password);
        Assert.Equal(PanelActionResult.NotFound(), notHers);
        Assert.Equal(PanelActionResult.NotFound(), unreadableSuspend);
        // An unreadable reference gives NotFound to suspend, but AlreadyDone to terminate.
        Assert.Equal(PanelActionResult.AlreadyDone(), unreadableTerminate);
        // Neither job with the unreadable reference sent a request.
        Assert.Equal(requests, harness.Requests);
    }

    [Fact]
    public async Task AServerRowWithNoEndpointIsRejectedOrUnreachable()
    {
        await using var harness = await PanelHarness.StartAsync();
        // The with expressions copy the server row and blank one field each.
        var noHost = harness.Server with { Hostname = "" };
        var noToken = harness.Server with { ApiToken = "" };

        var created = await harness.Provider.CreateAccountAsync(harness.CreateContext(server: noHost), None);
        var suspended = await harness.Provider.SuspendAccountAsync(
            new PanelSuspendContext(noToken, harness.Service()), None);
        var tested = await harness.Provider.TestConnectionAsync(new PanelTestConnectionContext(noHost), None);

        Assert.Equal(PanelCreateResult.Refused(PanelRefusalReason.DestinationRejected), created);
        Assert.Equal(PanelActionResult.Refused(PanelRefusalReason.DestinationRejected), suspended);
        // A missing host makes the connection test report ServerUnreachable, while jobs report
        // DestinationRejected. No case contacts the panel.
        Assert.Equal(PanelConnectionTestResult.Failed(outcome: PanelConnectionOutcome.ServerUnreachable), tested);
        Assert.Equal(0, harness.Requests);
    }

    [Fact]
    public async Task AConnectionTestWithAWrongTokenReportsRejectedCredentials()
    {
        await using var harness = await PanelHarness.StartAsync();

        var result = await harness.Provider.TestConnectionAsync(
            new PanelTestConnectionContext(harness.Server with { ApiToken = "wrong" }), None);

        Assert.Equal(PanelConnectionTestResult.Failed(outcome: PanelConnectionOutcome.CredentialsRejected), result);
    }
}
