using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.CyberPanel.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CyberPanel.Domain;

namespace Renrelia.Hostpanel.Plugins.CyberPanel.Application.Operations;

/// <summary>
/// Tells what the customer of a hosting account signs in to the panel with.
/// </summary>
internal sealed class CyberPanelLoginDetails
{
    /// <summary>
    /// Reads the account within the request's cancellation; only a hosted account has details.
    /// </summary>
    public async Task<ValueResult<PanelLoginDetails, PanelRefusalReason>> RunAsync(ICyberPanelApi api,
        PanelServerConnection server, CyberPanelAccountRef reference, CancellationToken ct)
    {
        var (account, stop) = await CyberPanelAccountCommand.ReadFitAsync(api: api, reference: reference, ct: ct);
        if (account is null)
        {
            // The same answer in ValueResult's terms: a refusal keeps its reason, the rest is not found.
            return stop is { Kind: PanelResultKind.Refused, Reason: { } reason }
                ? ValueResult<PanelLoginDetails, PanelRefusalReason>.Refused(reason)
                : ValueResult<PanelLoginDetails, PanelRefusalReason>.NotFound();
        }

        return ValueResult<PanelLoginDetails, PanelRefusalReason>.Done(new PanelLoginDetails(
            ControlPanelUrl: api.ControlPanelUrl,
            Username: reference.Username,
            MainDomain: reference.Domain));
    }
}
