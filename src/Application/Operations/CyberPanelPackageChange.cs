using Hostpanel.Sdk.Plugins.Provisioning;
using Renrelia.Hostpanel.Plugins.CyberPanel.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CyberPanel.Domain;

namespace Renrelia.Hostpanel.Plugins.CyberPanel.Application.Operations;

/// <summary>
/// Moves the website of a hosting account to another package.
/// </summary>
internal sealed class CyberPanelPackageChange
{
    /// <summary>
    /// Runs the change within the request's cancellation.
    /// </summary>
    public async Task<PanelActionResult> RunAsync(ICyberPanelApi api, CyberPanelAccountRef reference,
        string package, CancellationToken ct)
    {
        var (account, stop) = await CyberPanelAccountCommand.ReadFitAsync(api: api, reference: reference, ct: ct);
        if (account is null)
        {
            return stop!;
        }

        // Ordinal, as the create compares package names, so only the panel's exact spelling is the same
        // package and no command is sent for it.
        if (string.Equals(account.Website?.PackageName, package, StringComparison.Ordinal))
        {
            return PanelActionResult.AlreadyDone();
        }

        var answer = await api.ChangePackageAsync(domain: reference.Domain, packageName: package, ct: ct);
        return CyberPanelAccountCommand.Result(answer: answer);
    }
}
