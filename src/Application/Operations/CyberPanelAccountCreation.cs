using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.CyberPanel.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CyberPanel.Domain;
using Renrelia.Hostpanel.Plugins.CyberPanel.Domain.Enums;
using Renrelia.Hostpanel.Plugins.CyberPanel.Infrastructure.Configuration;
using Microsoft.Extensions.Logging;

namespace Renrelia.Hostpanel.Plugins.CyberPanel.Application.Operations;

/// <summary>
/// Provisions a hosting account: the website with its user and package.
/// </summary>
internal sealed class CyberPanelAccountCreation
{
    private readonly ILogger _logger;

    public CyberPanelAccountCreation(ILogger logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Refuses locally every create that could never succeed, before any request is sent.
    /// </summary>
    public static PanelRefusalReason? InputRefusal(PanelCreateAccountContext context)
    {
        // Reseller accounts are not supported.
        if (context.Level == PanelAccountLevel.Reseller)
        {
            return PanelRefusalReason.DestinationRejected;
        }

        // The checks run in this order, so when several inputs fail only the first reason is
        // reported.
        if (!CyberPanelUsernames.IsValid(username: context.Username))
        {
            return PanelRefusalReason.InvalidUsername;
        }

        if (!CyberPanelInputRules.IsSendable(value: context.Password))
        {
            return PanelRefusalReason.WeakPassword;
        }

        if (!CyberPanelDomains.IsValid(domain: context.DomainName))
        {
            return PanelRefusalReason.InvalidDomain;
        }

        // Null means every local check passed. Whether the package exists on the server is checked
        // only during the create.
        return CyberPanelInputRules.IsSendable(value: context.Package.Name)
            ? null
            : PanelRefusalReason.PackageNotFound;
    }

    /// <summary>
    /// Runs the whole create within the request's cancellation.
    /// </summary>
    public async Task<PanelCreateResult> RunAsync(ICyberPanelApi api, PanelCreateAccountContext context, string email,
        CancellationToken ct)
    {
        // The same reference is used for the lookup, the read-back and every result, so a repeated
        // create finds the account it made before.
        var reference = new CyberPanelAccountRef(Username: context.Username, Domain: context.DomainName);

        var existing = await CyberPanelAccountReader.ReadAsync(api: api, reference: reference, ct: ct);
        if (existing.Outcome == CyberPanelOutcome.Refused)
        {
            return PanelCreateResult.Refused(existing.Refusal);
        }

        var state = existing.Value;

        // An administrator account is never taken over.
        if (state.IsAdministrator)
        {
            return PanelCreateResult.Refused(PanelRefusalReason.InvalidUsername);
        }

        var website = state.Website;
        if (website is not null)
        {
            if (state.User is null)
            {
                // A website on this domain without the requested user means the domain is taken by
                // something else.
                return PanelCreateResult.Refused(PanelRefusalReason.InvalidDomain);
            }

            // Both present means an earlier create succeeded, so a retry reports the existing
            // account instead of creating it again.
            return PanelCreateResult.AlreadyExists(
                providerAccountRef: reference.Text,
                mainDomain: website.Domain,
                controlPanelUrl: api.ControlPanelUrl);
        }

        // A user without its website is a half-made account, reported as pending rather than created
        // again with a name that is taken.
        if (state.User is not null)
        {
            return PanelCreateResult.Pending(providerAccountRef: reference.Text);
        }

        // The package is checked before the create, so an unknown name is refused without touching
        // the server's accounts.
        var packages = await api.ListPackagesAsync(ct: ct);
        if (packages.Outcome == CyberPanelOutcome.Refused)
        {
            return PanelCreateResult.Refused(packages.Refusal);
        }

        // Ordinal, so the package name must match the panel's spelling and case exactly.
        if (!packages.Value.Contains(value: context.Package.Name, comparer: StringComparer.Ordinal))
        {
            return PanelCreateResult.Refused(PanelRefusalReason.PackageNotFound);
        }

        var site = new CyberPanelNewSite(
            Username: context.Username,
            Password: context.Password,
            Email: email,
            Domain: context.DomainName,
            PackageName: context.Package.Name);

        var created = await api.CreateWebsiteAsync(site: site, ct: ct);

        // A create that was not refused is reported as pending until it is confirmed.
        if (created.Outcome != CyberPanelOutcome.Refused)
        {
            _logger.LogInformation(
                "CyberPanel account creation accepted for service {ServiceId} on server {ServerId}.",
                context.Service.ServiceId,
                context.Server.ServerId);
            return PanelCreateResult.Pending(providerAccountRef: reference.Text);
        }

        // The call that said no may still have done the work, so the account is looked up once more
        // before the order is rejected.
        var readBack = await CyberPanelAccountReader.ReadAsync(api: api, reference: reference, ct: ct);
        // The read-back counts only when the read itself succeeded and shows both the user and the
        // website; otherwise the create's own refusal stands.
        if (readBack.Outcome == CyberPanelOutcome.Accepted && readBack.Value?.User is not null &&
            readBack.Value.Website is { } readBackSite)
        {
            return PanelCreateResult.AlreadyExists(
                providerAccountRef: reference.Text,
                mainDomain: readBackSite.Domain,
                controlPanelUrl: api.ControlPanelUrl);
        }

        _logger.LogWarning(
            "CyberPanel refused to create the account of service {ServiceId} ({Reason}).",
            context.Service.ServiceId,
            created.Refusal);
        return PanelCreateResult.Refused(created.Refusal);
    }
}
