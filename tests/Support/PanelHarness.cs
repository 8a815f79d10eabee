using CyberPanel.StandIn;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using Renrelia.Hostpanel.Plugins.CyberPanel.Application;

namespace Renrelia.Hostpanel.Plugins.CyberPanel.Tests.Support;

/// <summary>
/// The provider built as the example builds it, its transport reaching the stand-in panel on a loopback
/// port the system picks, or answering every request itself. Counts the requests that reach the panel.
/// </summary>
internal sealed class PanelHarness : IPanelTransport, IAsyncDisposable
{
    public const string Admin = "admin";
    public const string Token = "s3cret";
    public const string Reference = "alice@alice.example.com";

    private readonly WebApplication? _server;
    private readonly Func<HttpRequestMessage, HttpResponseMessage>? _answer;
    private int _requests;

    private PanelHarness(CyberPanelStandIn panel, WebApplication? server,
        Func<HttpRequestMessage, HttpResponseMessage>? answer)
    {
        Panel = panel;
        _server = server;
        _answer = answer;
        var address = new Uri(server?.Urls.Single() ?? "http://panel.test:8090");
        Server = new PanelServerConnection(
            ServerId: "server-1", Hostname: address.Host, Port: address.Port, UseHttps: false,
            Username: Admin, ApiToken: Token);
        Provider = new CyberPanelProvisioningProvider(
            configuration: new ConfigurationBuilder().Build(),
            logger: NullLogger<CyberPanelProvisioningProvider>.Instance,
            transport: this);
    }

    public CyberPanelStandIn Panel { get; }

    public CyberPanelProvisioningProvider Provider { get; }

    public PanelServerConnection Server { get; }

    public int Requests => _requests;

    public static async Task<PanelHarness> StartAsync()
    {
        var panel = new CyberPanelStandIn(adminUser: Admin, adminPassword: Token, packages: ["Basic", "Pro"]);
        return new PanelHarness(panel, await CyberPanelStandInServer.StartAsync(panel: panel, port: 0), null);
    }

    /// <summary>
    /// No panel behind it: every request gets the answer made for it.
    /// </summary>
    public static PanelHarness Answering(Func<HttpRequestMessage, HttpResponseMessage> answer)
    {
        return new PanelHarness(new CyberPanelStandIn(adminUser: Admin, adminPassword: Token, packages: []), null,
            answer);
    }

    public HttpClient CreateClient(PanelServerConnection server) => new(new CountingHandler(this));

    public PanelService Service(string? reference = Reference) => new(ServiceId: "service-1", ProvisioningRef: reference);

    public PanelCreateAccountContext CreateContext(
        string username = "alice",
        string password = "Passw0rd!",
        string email = "alice@example.com",
        string domain = "alice.example.com",
        string package = "Basic",
        PanelAccountLevel level = PanelAccountLevel.Customer,
        PanelServerConnection? server = null)
    {
        return new PanelCreateAccountContext(
            Server: server ?? Server,
            Service: Service(reference: null),
            Client: new PanelClient(Email: email),
            Level: level,
            Username: username,
            Password: password,
            DomainName: domain,
            Package: new PanelPackageDetails(Name: package));
    }

    public Task<PanelCreateResult> CreateAsync(string username = "alice", string domain = "alice.example.com")
    {
        return Provider.CreateAccountAsync(CreateContext(username: username, domain: domain), CancellationToken.None);
    }

    public async ValueTask DisposeAsync()
    {
        if (_server is not null)
        {
            await _server.DisposeAsync();
        }
    }

    private sealed class CountingHandler(PanelHarness harness) : DelegatingHandler(new SocketsHttpHandler())
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
        {
            Interlocked.Increment(ref harness._requests);
            return harness._answer is { } answer ? Task.FromResult(answer(request)) : base.SendAsync(request, ct);
        }
    }
}
