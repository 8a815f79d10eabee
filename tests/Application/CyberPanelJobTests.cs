using CyberPanel.StandIn;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.CyberPanel.Tests.Support;

namespace Renrelia.Hostpanel.Plugins.CyberPanel.Tests.Application;

/// <summary>
/// Each job once, through the provider against the stand-in panel.
/// </summary>
public sealed class CyberPanelJobTests
{
    /// <summary>
    /// Shorthand for CancellationToken.None; no test here cancels a job.
    /// </summary>
    private static readonly CancellationToken None = CancellationToken.None;

    [Fact]
    public async Task CreateIsPendingThenAlreadyExists()
    {
        await using var harness = await PanelHarness.StartAsync();

        var created = await harness.CreateAsync();
        // A second create with the same inputs must not fail: it reports AlreadyExists with the
        // existing account's reference, main domain and panel address.
        var again = await harness.CreateAsync();

        // The result records compare by value, so every field must match, including the null main
        // domain and panel address that Pending leaves empty.
        Assert.Equal(PanelCreateResult.Pending(providerAccountRef: PanelHarness.Reference), created);
        Assert.Equal(new CyberPanelStandIn.Website(Package: "Basic", Owner: "alice", Suspended: false),
            harness.Panel.FindWebsite(domain: "alice.example.com"));
        Assert.Equal(PanelCreateResult.AlreadyExists(
            providerAccountRef: PanelHarness.Reference,
            mainDomain: "alice.example.com",
            controlPanelUrl: $"http://{harness.Server.Hostname}:{harness.Server.Port}/"), again);
    }

    [Fact]
    public async Task SuspendSuspendsTheWebsite()
    {
        await using var harness = await PanelHarness.StartAsync();
        await harness.CreateAsync();

        var result = await harness.Provider.SuspendAccountAsync(
            new PanelSuspendContext(harness.Server, harness.Service()), None);

        Assert.Equal(PanelActionResult.Done(), result);
        // The null-forgiving operator only quiets the compiler: if the site were gone, reading
        // Suspended would throw and fail the test.
        Assert.True(harness.Panel.FindWebsite(domain: "alice.example.com")!.Suspended);
    }

    [Fact]
    public async Task UnsuspendLiftsTheSuspension()
    {
        await using var harness = await PanelHarness.StartAsync();
        await harness.CreateAsync();
        // The account is suspended first, so the unsuspend has a suspension to lift.
        await harness.Provider.SuspendAccountAsync(new PanelSuspendContext(harness.Server, harness.Service()), None);

        var result = await harness.Provider.UnsuspendAccountAsync(
            new PanelAccountContext(harness.Server, harness.Service()), None);

        Assert.Equal(PanelActionResult.Done(), result);
        Assert.False(harness.Panel.FindWebsite(domain: "alice.example.com")!.Suspended);
    }

    [Fact]
    public async Task TerminateRemovesTheAccountThenIsAlreadyDone()
    {
        await using var harness = await PanelHarness.StartAsync();
        await harness.CreateAsync();
        var context = new PanelTerminateContext(harness.Server, harness.Service());

        var result = await harness.Provider.TerminateAccountAsync(context, None);
        // The same context is sent twice. The second terminate finds neither site nor user and
        // reports AlreadyDone rather than NotFound, so a repeated terminate is not an error.
        var again = await harness.Provider.TerminateAccountAsync(context, None);

        Assert.Equal(PanelActionResult.Done(), result);
        Assert.Null(harness.Panel.FindWebsite(domain: "alice.example.com"));
        // Terminate removes the owner's user as well as the website.
        Assert.Null(harness.Panel.FindUser(username: "alice"));
        Assert.Equal(PanelActionResult.AlreadyDone(), again);
    }

    [Fact]
    public async Task PackageChangeMovesTheWebsiteOnceOnly()
    {
        await using var harness = await PanelHarness.StartAsync();
        await harness.CreateAsync();
        var context = new PanelChangePackageContext(harness.Server, harness.Service(), new PanelPackageDetails("Pro"));

        var result = await harness.Provider.ChangePackageAsync(context, None);
        // The request count is taken between the two changes, so only the second change's calls
        // are counted. If the first change leaves it at n, the check below expects n + 2.
        var requests = harness.Requests;
        var again = await harness.Provider.ChangePackageAsync(context, None);

        Assert.Equal(PanelActionResult.Done(), result);
        Assert.Equal("Pro", harness.Panel.FindWebsite(domain: "alice.example.com")!.Package);
        Assert.Equal(PanelActionResult.AlreadyDone(), again);
        // The second change only read the account: the listing and the user.
        Assert.Equal(requests + 2, harness.Requests);
    }

    [Fact]
    public async Task PasswordChangeSetsTheUsersPassword()
    {
        await using var harness = await PanelHarness.StartAsync();
        await harness.CreateAsync();

        var result = await harness.Provider.ChangePasswordAsync(
            new PanelChangePasswordContext(harness.Server, harness.Service(), "N3wPassw0rd"), None);

        Assert.Equal(PanelActionResult.Done(), result);
        Assert.Equal("N3wPassw0rd", harness.Panel.FindUser(username: "alice")!.Password);
    }

    [Fact]
    public async Task LoginDetailsNameThePanelTheUserAndTheDomain()
    {
        await using var harness = await PanelHarness.StartAsync();
        await harness.CreateAsync();

        var result = await harness.Provider.GetLoginDetailsAsync(
            new PanelAccountContext(harness.Server, harness.Service()), None);

        Assert.Equal(new PanelLoginDetails(
            ControlPanelUrl: $"http://{harness.Server.Hostname}:{harness.Server.Port}/",
            Username: "alice",
            MainDomain: "alice.example.com"), result.Value);
    }

    [Fact]
    public async Task PackageListingGivesThePanelsPackages()
    {
        await using var harness = await PanelHarness.StartAsync();

        var result = await harness.Provider.ListPackagesAsync(new PanelListPackagesContext(harness.Server), None);

        // Exactly these two names are expected, in this order, with their case kept.
        Assert.Equal(["Basic", "Pro"], result.Value!.Select(package => package.Name));
    }

    [Fact]
    public async Task ConnectionTestSucceedsWithTheVersion()
    {
        await using var harness = await PanelHarness.StartAsync();

        var result = await harness.Provider.TestConnectionAsync(new PanelTestConnectionContext(harness.Server), None);

        Assert.Equal(PanelConnectionTestResult.Connected(panelVersion: "2.4.1"), result);
    }

    [Fact]
    public async Task SsoUsageAndTheAccountListAreNotSupported()
    {
        await using var harness = await PanelHarness.StartAsync();
        var account = new PanelAccountContext(harness.Server, harness.Service());

        // No account is created here, so these jobs run against an empty panel.
        var sso = await harness.Provider.CreateSsoLinkAsync(new PanelSsoContext(harness.Server, harness.Service()), None);
        var usage = await harness.Provider.GetUsageAsync(account, None);
        var accounts = await harness.Provider.ListAccountsAsync(new PanelListAccountsContext(harness.Server), None);

        Assert.Equal(PanelResultKind.NotSupported, sso.Kind);
        Assert.Equal(PanelResultKind.NotSupported, usage.Kind);
        Assert.Equal(PanelResultKind.NotSupported, accounts.Kind);
        // Zero requests: all three jobs answer NotSupported without contacting the panel.
        Assert.Equal(0, harness.Requests);
    }
}
