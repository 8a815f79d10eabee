// The host's part: builds the provider as the host does and runs the one job the command line names.
// Usage: <panel address> <user> <token> <job> [<argument> ...]
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Renrelia.Hostpanel.Plugins.CyberPanel.Application;

// A first argument that is not an absolute URI, such as a bare host name, also prints the usage;
// exit code 2 keeps this apart from a failed job's 1.
if (args.Length < 4 || !Uri.TryCreate(args[0], UriKind.Absolute, out var address))
{
    Console.Error.WriteLine("usage: <panel address> <user> <token> <job> [<argument> ...]");
    return 2;
}

// Disposed at the end of the program, which lets the console logger write out what it has queued.
using var loggers = LoggerFactory.Create(logging => logging.AddSimpleConsole(console => console.SingleLine = true));
// Built from no source, so the provider sees no settings.
var provider = new CyberPanelProvisioningProvider(
    configuration: new ConfigurationBuilder().Build(),
    logger: loggers.CreateLogger<CyberPanelProvisioningProvider>(),
    transport: new NewClientTransport());
IProvisioningPanelPlugin panel = provider;

// Uri fills in the scheme's default port where the address names none, 443 for https and 80 for
// http, so Port is never null here.
var server = new PanelServerConnection(
    ServerId: "example",
    Hostname: address.Host,
    Port: address.Port,
    UseHttps: address.Scheme == Uri.UriSchemeHttps,
    Username: args[1],
    ApiToken: args[2]);
var job = args[3];
// Empty when exactly four arguments are given.
var arguments = args[4..];
// Each job on an account takes the reference that create printed, as user@domain.
var service = new PanelService(ServiceId: "example", ProvisioningRef: arguments.FirstOrDefault());

try
{
    // Matched on job and argument count together: "suspend user@domain" gives ("suspend", 1),
    // while "suspend" alone reaches the last arm and its exception. Create's five arguments are
    // username, password, email, domain and package, in that order.
    object result = (job, arguments.Length) switch
    {
        ("test", 0) => await panel.TestConnectionAsync(new PanelTestConnectionContext(server), default),
        ("packages", 0) => await ListPackagesAsync(),
        ("create", 5) => await panel.CreateAccountAsync(new PanelCreateAccountContext(
            Server: server,
            Service: new PanelService(ServiceId: $"example-{Guid.NewGuid():N}", ProvisioningRef: null),
            Client: new PanelClient(Email: arguments[2]),
            Level: PanelAccountLevel.Customer,
            Username: arguments[0],
            Password: arguments[1],
            DomainName: arguments[3],
            Package: new PanelPackageDetails(Name: arguments[4])), default),
        ("suspend", 1) => await panel.SuspendAccountAsync(new PanelSuspendContext(server, service), default),
        ("unsuspend", 1) => await panel.UnsuspendAccountAsync(new PanelAccountContext(server, service), default),
        ("terminate", 1) => await panel.TerminateAccountAsync(new PanelTerminateContext(server, service), default),
        ("package", 2) => await panel.ChangePackageAsync(
            new PanelChangePackageContext(server, service, new PanelPackageDetails(Name: arguments[1])), default),
        ("password", 2) => await panel.ChangePasswordAsync(
            new PanelChangePasswordContext(server, service, arguments[1]), default),
        ("login", 1) => await ((IProvisioningPanelLoginPlugin)provider).GetLoginDetailsAsync(
            new PanelAccountContext(server, service), default),
        ("sso", 1) => await panel.CreateSsoLinkAsync(new PanelSsoContext(server, service), default),
        ("usage", 1) => await panel.GetUsageAsync(new PanelAccountContext(server, service), default),
        ("accounts", 0) => await panel.ListAccountsAsync(new PanelListAccountsContext(server), default),
        _ => throw new ArgumentException($"unknown job or wrong number of arguments: {job}"),
    };
    // A record prints its properties, such as Kind and Reason.
    Console.WriteLine(result);
    return 0;
}
catch (Exception exception)
{
    // Every exception ends here, including a failed cast to the login or packages interface.
    Console.WriteLine($"failed: {exception.Message}");
    return 1;
}

// The listing printed name by name, since the result's record prints its list only as a type.
async Task<object> ListPackagesAsync()
{
    var listed = await ((IProvisioningPanelPackagesPlugin)provider).ListPackagesAsync(
        new PanelListPackagesContext(server), default);
    // Where Value holds a list, its names print one per line; otherwise the whole result is
    // printed.
    return listed.Value is { } packages ? string.Join(Environment.NewLine, packages.Select(p => p.Name)) : listed;
}

/// <summary>
/// Hands out a new HttpClient for each call, as the host's transport does.
/// </summary>
internal sealed class NewClientTransport : IPanelTransport
{
    /// <summary>
    /// The server argument is ignored, and no base address is set on the client here.
    /// </summary>
    public HttpClient CreateClient(PanelServerConnection server) => new();
}
