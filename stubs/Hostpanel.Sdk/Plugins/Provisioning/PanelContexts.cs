// Stands in for the host's SDK, which no registry serves.
using Hostpanel.Sdk.Plugins.Enums;

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>
/// One panel server as the host keeps it: where it is and what it is reached with.
/// </summary>
public sealed record PanelServerConnection(
    string ServerId, string Hostname, int? Port, bool UseHttps, string Username, string ApiToken);

/// <summary>
/// The host's service that an account belongs to, with the reference the plug-in gave it.
/// </summary>
public sealed record PanelService(string ServiceId, string? ProvisioningRef);

/// <summary>
/// The host's customer that orders an account.
/// </summary>
public sealed record PanelClient(string? Email);

public sealed record PanelCreateAccountContext(
    PanelServerConnection Server,
    PanelService Service,
    PanelClient Client,
    PanelAccountLevel Level,
    string Username,
    string Password,
    string DomainName,
    PanelPackageDetails Package);

public sealed record PanelAccountContext(PanelServerConnection Server, PanelService Service);

public sealed record PanelSuspendContext(PanelServerConnection Server, PanelService Service);

public sealed record PanelTerminateContext(PanelServerConnection Server, PanelService Service);

public sealed record PanelChangePackageContext(
    PanelServerConnection Server, PanelService Service, PanelPackageDetails Package);

public sealed record PanelChangePasswordContext(PanelServerConnection Server, PanelService Service, string NewPassword);

public sealed record PanelSsoContext(PanelServerConnection Server, PanelService Service);

public sealed record PanelListPackagesContext(PanelServerConnection Server);

public sealed record PanelTestConnectionContext(PanelServerConnection Server);

public sealed record PanelListAccountsContext(PanelServerConnection Server);
