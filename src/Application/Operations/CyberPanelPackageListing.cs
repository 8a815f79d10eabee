using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.CyberPanel.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CyberPanel.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CyberPanel.Application.Operations;

/// <summary>
/// Lists the packages the panel offers.
/// </summary>
internal sealed class CyberPanelPackageListing
{
    /// <summary>
    /// The panel's package names, or the reason it refused to list them.
    /// </summary>
    public async Task<ValueResult<IReadOnlyList<PanelPackageDetails>, PanelRefusalReason>> RunAsync(
        ICyberPanelApi api,
        CancellationToken ct)
    {
        var packages = await api.ListPackagesAsync(ct: ct);
        if (packages.Outcome == CyberPanelOutcome.Refused)
        {
            return ValueResult<IReadOnlyList<PanelPackageDetails>, PanelRefusalReason>.Refused(packages.Refusal);
        }

        return ValueResult<IReadOnlyList<PanelPackageDetails>, PanelRefusalReason>.Done(
            packages.Value.Select(name => new PanelPackageDetails(Name: name)).ToList());
    }
}
