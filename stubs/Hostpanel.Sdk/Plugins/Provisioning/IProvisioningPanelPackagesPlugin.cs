// Stands in for the host's SDK, which no registry serves.
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Results;

namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>
/// A panel plug-in that can list the packages its panel offers.
/// </summary>
public interface IProvisioningPanelPackagesPlugin
{
    Task<ValueResult<IReadOnlyList<PanelPackageDetails>, PanelRefusalReason>> ListPackagesAsync(
        PanelListPackagesContext context,
        CancellationToken ct);
}
