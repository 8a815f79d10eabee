using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Renrelia.Hostpanel.Plugins.CyberPanel.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CyberPanel.Domain;
using Renrelia.Hostpanel.Plugins.CyberPanel.Domain.Enums;
using Renrelia.Hostpanel.Plugins.CyberPanel.Infrastructure.Configuration;
using Microsoft.Extensions.Logging;

namespace Renrelia.Hostpanel.Plugins.CyberPanel.Application.Operations;

/// <summary>
/// Terminates a hosting account: the website first, then its user.
/// </summary>
internal sealed class CyberPanelAccountTermination
{
    private readonly ILogger _logger;

    public CyberPanelAccountTermination(ILogger logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Runs the whole termination within the request's cancellation.
    /// </summary>
    public async Task<PanelActionResult> RunAsync(ICyberPanelApi api, CyberPanelAccountRef reference,
        PanelService service, CancellationToken ct)
    {
        // The current state is read first, so a repeated termination finds nothing to do instead
        // of failing.
        var existing = await CyberPanelAccountReader.ReadAsync(api: api, reference: reference, ct: ct);
        if (existing.Outcome == CyberPanelOutcome.Refused)
        {
            return PanelActionResult.Refused(existing.Refusal);
        }

        var state = existing.Value;

        // An administrator account is never removed by a termination.
        if (state.IsAdministrator)
        {
            return PanelActionResult.Refused(PanelRefusalReason.DestinationRejected);
        }

        // Nothing left to remove means the work was done before, which the order records as done
        // rather than as an error to retry.
        if (state.User is null)
        {
            return PanelActionResult.AlreadyDone();
        }

        // Records whether this run deleted anything, which decides between Done and AlreadyDone at
        // the end.
        var removed = false;

        // The website is removed first, and the user only once this is confirmed.
        if (state.Website is not null)
        {
            var siteDeleted = await api.DeleteWebsiteAsync(domain: reference.Domain, ct: ct);

            // A deletion still running is reported as pending; a refusal is believed only while the
            // website is still there.
            if (siteDeleted.Outcome == CyberPanelOutcome.Running)
            {
                return PanelActionResult.Pending();
            }

            // A refused deletion of a website that is already gone counts as removed.
            if (siteDeleted.Outcome == CyberPanelOutcome.Refused &&
                await CyberPanelAccountReader.WebsiteStillExistsAsync(api: api, domain: reference.Domain, ct: ct))
            {
                return PanelActionResult.Refused(siteDeleted.Refusal);
            }

            removed = true;
        }

        // The user is looked up afresh rather than taken from the first read, and is deleted only
        // if still there.
        if (await api.FindUserAsync(username: reference.Username, ct: ct) is not null)
        {
            var userDeleted = await api.DeleteUserAsync(username: reference.Username, ct: ct);
            // As with the website, a refusal is believed only while the user can still be found.
            if (userDeleted.Outcome == CyberPanelOutcome.Refused &&
                await api.FindUserAsync(username: reference.Username, ct: ct) is not null)
            {
                return PanelActionResult.Refused(userDeleted.Refusal);
            }

            removed = true;
        }

        if (removed)
        {
            _logger.LogInformation(
                "CyberPanel account of service {ServiceId} terminated.",
                service.ServiceId);
        }

        // If no website existed and the user was gone by the second lookup, nothing was removed
        // and the result is already done.
        return removed ? PanelActionResult.Done() : PanelActionResult.AlreadyDone();
    }
}
