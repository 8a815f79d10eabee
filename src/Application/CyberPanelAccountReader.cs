using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Renrelia.Hostpanel.Plugins.CyberPanel.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CyberPanel.Domain;
using Renrelia.Hostpanel.Plugins.CyberPanel.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CyberPanel.Application;

/// <summary>
/// Reads the state of an account before anything is done to it: the user and
/// the site it holds.
/// </summary>
internal static class CyberPanelAccountReader
{
    /// <summary>
    /// The whole read: the user and the site of the account, or the refusal
    /// that stopped the read.
    /// </summary>
    public static async Task<CyberPanelResult<CyberPanelAccountState>> ReadAsync(
        ICyberPanelApi api,
        CyberPanelAccountRef reference,
        CancellationToken ct)
    {
        CyberPanelResult<IReadOnlyList<CyberPanelWebsite>> websites = await api.ListWebsitesAsync(ct);
        // A refused listing ends the read before the user is looked up.
        if (websites.Outcome == CyberPanelOutcome.Refused)
        {
            return CyberPanelResult<CyberPanelAccountState>.Refuse(websites.Refusal);
        }

        // A domain with no site in the listing gives a null site, not a refusal.
        return CyberPanelResult<CyberPanelAccountState>.Ok(new CyberPanelAccountState(
            await api.FindUserAsync(reference.Username, ct),
            FindWebsite(websites.Value, reference.Domain)));
    }

    /// <summary>
    /// The site for the domain, compared without regard to case, or null where
    /// there is none.
    /// </summary>
    public static CyberPanelWebsite? FindWebsite(IReadOnlyList<CyberPanelWebsite> websites, string domain)
        => websites.FirstOrDefault(website => string.Equals(website.Domain, domain, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// The result an account is refused with, or null where the account may be
    /// acted on: an administrator is refused, an account that is not hosted is
    /// not found.
    /// </summary>
    public static PanelActionResult? Unfit(CyberPanelAccountState account)
    {
        // Checked before hosting, so an administrator account is refused even where it holds the
        // site.
        if (account.IsAdministrator)
        {
            return PanelActionResult.Refused(PanelRefusalReason.UsernameRefused);
        }

        // Null tells the caller the account may be acted on.
        return account.IsHosted ? null : PanelActionResult.NotFound();
    }

    /// <summary>
    /// Whether there is still a website at the domain.
    /// </summary>
    /// <remarks>
    /// A refused listing is taken as the website still being there.
    /// </remarks>
    public static async Task<bool> WebsiteStillExistsAsync(ICyberPanelApi api, string domain, CancellationToken ct)
    {
        CyberPanelResult<IReadOnlyList<CyberPanelWebsite>> leftover = await api.ListWebsitesAsync(ct);
        // || stops at a refused listing, so Value, which would throw there, is read only from an
        // accepted one. A removal is never confirmed from a listing the panel refused.
        return leftover.Outcome == CyberPanelOutcome.Refused || FindWebsite(leftover.Value, domain) is not null;
    }
}
