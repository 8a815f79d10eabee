using Renrelia.Hostpanel.Plugins.CyberPanel.Domain;

namespace Renrelia.Hostpanel.Plugins.CyberPanel.Application.Interfaces;

/// <summary>
/// The panel's commands as the operations call them. A failure that is not a refusal is thrown as
/// CyberPanelApiException.
/// </summary>
internal interface ICyberPanelApi
{
    /// <summary>
    /// The panel's address, as its customers open it.
    /// </summary>
    string ControlPanelUrl { get; }

    Task VerifyConnectionAsync(CancellationToken ct);

    Task<string?> ReadVersionAsync(CancellationToken ct);

    Task<CyberPanelResult<IReadOnlyList<CyberPanelWebsite>>> ListWebsitesAsync(CancellationToken ct);

    Task<CyberPanelResult<IReadOnlyList<string>>> ListPackagesAsync(CancellationToken ct);

    /// <summary>
    /// The user, or null where the panel says there is none.
    /// </summary>
    Task<CyberPanelUser?> FindUserAsync(string username, CancellationToken ct);

    Task<CyberPanelResult> CreateWebsiteAsync(CyberPanelNewSite site, CancellationToken ct);

    Task<CyberPanelResult> SetWebsiteSuspendedAsync(string domain, bool suspended, CancellationToken ct);

    Task<CyberPanelResult> DeleteWebsiteAsync(string domain, CancellationToken ct);

    Task<CyberPanelResult> DeleteUserAsync(string username, CancellationToken ct);

    Task<CyberPanelResult> ChangePackageAsync(string domain, string packageName, CancellationToken ct);

    Task<CyberPanelResult> ChangePasswordAsync(string username, string password, CancellationToken ct);
}
