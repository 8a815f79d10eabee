using Hostpanel.Sdk.Plugins.Provisioning;
using Renrelia.Hostpanel.Plugins.CyberPanel.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CyberPanel.Domain;

namespace Renrelia.Hostpanel.Plugins.CyberPanel.Application.Operations;

/// <summary>
/// Suspends the website of a hosting account, or lifts its suspension.
/// </summary>
internal sealed class CyberPanelWebsiteSuspension
{
    /// <summary>
    /// Runs the change in the direction the flag gives, within the request's cancellation.
    /// </summary>
    public async Task<PanelActionResult> RunAsync(ICyberPanelApi api, CyberPanelAccountRef reference,
        bool suspended, CancellationToken ct)
    {
        var (account, stop) = await CyberPanelAccountCommand.ReadFitAsync(api: api, reference: reference, ct: ct);
        if (account is null)
        {
            return stop!;
        }

        var answer = await api.SetWebsiteSuspendedAsync(domain: reference.Domain, suspended: suspended, ct: ct);
        return CyberPanelAccountCommand.Result(answer: answer);
    }
}
