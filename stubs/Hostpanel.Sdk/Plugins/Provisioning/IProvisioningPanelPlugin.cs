// Stands in for the host's SDK, which no registry serves.
namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>
/// The jobs the host runs on a hosting account through a panel plug-in.
/// </summary>
public interface IProvisioningPanelPlugin
{
    Task<PanelCreateResult> CreateAccountAsync(PanelCreateAccountContext context, CancellationToken ct);

    Task<PanelActionResult> SuspendAccountAsync(PanelSuspendContext context, CancellationToken ct);

    Task<PanelActionResult> UnsuspendAccountAsync(PanelAccountContext context, CancellationToken ct);

    Task<PanelActionResult> TerminateAccountAsync(PanelTerminateContext context, CancellationToken ct);

    Task<PanelActionResult> ChangePackageAsync(PanelChangePackageContext context, CancellationToken ct);

    Task<PanelActionResult> ChangePasswordAsync(PanelChangePasswordContext context, CancellationToken ct);

    Task<PanelSsoResult> CreateSsoLinkAsync(PanelSsoContext context, CancellationToken ct);

    Task<PanelUsageResult> GetUsageAsync(PanelAccountContext context, CancellationToken ct);

    Task<PanelConnectionTestResult> TestConnectionAsync(PanelTestConnectionContext context, CancellationToken ct);

    Task<PanelAccountListResult> ListAccountsAsync(PanelListAccountsContext context, CancellationToken ct);
}
