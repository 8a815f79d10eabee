// Stands in for the host's SDK, which no registry serves.
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Results;

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>
/// A panel plug-in that can tell a customer how to sign in.
/// </summary>
public interface IProvisioningPanelLoginPlugin
{
    Task<ValueResult<PanelLoginDetails, PanelRefusalReason>> GetLoginDetailsAsync(PanelAccountContext context,
        CancellationToken ct);
}
