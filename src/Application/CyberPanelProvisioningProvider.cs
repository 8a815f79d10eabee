/*
 * Implements the host's provisioning plugin contracts for CyberPanel by passing each panel request
 * to a matching operation object. Account methods first check their input locally or parse the
 * service's provisioning reference. They then build a fresh API client for the target server
 * through ApiFor, await the operation with it, and dispose the client in a finally block. The
 * operation objects are created once in the constructor and reused, each receiving that call's
 * client as an argument. When no endpoint can be built from the server connection, the request is
 * refused, or the connection test reports the server unreachable, before any request is sent.
 * Single sign-on, usage and account listing are reported as not supported.
 */
using System.Collections.Generic;
using Hostpanel.Sdk.Base;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Http;
using Hostpanel.Sdk.Plugins.Provisioning;
using Hostpanel.Sdk.Plugins.Results;
using Renrelia.Hostpanel.Plugins.CyberPanel.Application.Operations;
using Renrelia.Hostpanel.Plugins.CyberPanel.Domain;
using Renrelia.Hostpanel.Plugins.CyberPanel.Infrastructure;
using Renrelia.Hostpanel.Plugins.CyberPanel.Infrastructure.Configuration;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Renrelia.Hostpanel.Plugins.CyberPanel.Application;

/// <summary>
/// Provisions accounts on a CyberPanel server.
/// </summary>
public sealed class CyberPanelProvisioningProvider : ProvisioningProviderBase, IProvisioningPanelPlugin,
    IProvisioningPanelLoginPlugin, IProvisioningPanelPackagesPlugin
{
    /// <summary>
    /// Stable identifier of this connector.
    /// </summary>
    public const string PluginId = "cyberpanel";

    /// <summary>
    /// Supplied by the host; ApiFor asks it for a new HTTP client on every call rather than keeping
    /// one.
    /// </summary>
    private readonly IPanelTransport _transport;
    /// <summary>
    /// Passed into a new PluginHttp for each client, so a test can supply its own clock through the
    /// internal constructor.
    /// </summary>
    private readonly TimeProvider _timeProvider;

    /// <summary>
    /// Built once and shared by every call; none of these holds the API client, which each RunAsync
    /// receives as an argument.
    /// </summary>
    private readonly CyberPanelAccountCreation _creation;
    private readonly CyberPanelAccountTermination _termination;
    private readonly CyberPanelPackageChange _packageChange;
    private readonly CyberPanelPasswordChange _passwordChange;
    private readonly CyberPanelWebsiteSuspension _suspension;
    private readonly CyberPanelConnectionTest _connectionTest;
    private readonly CyberPanelLoginDetails _loginDetails;
    private readonly CyberPanelPackageListing _packageListing;

    /// <summary>
    /// Initialises the provisioning provider with its configuration, its logger and the host's panel
    /// transport.
    /// </summary>
    public CyberPanelProvisioningProvider(
        IConfiguration configuration,
        ILogger<CyberPanelProvisioningProvider> logger,
        IPanelTransport transport)
        : this(configuration, logger, transport, TimeProvider.System)
    {
    }

    /// <summary>
    /// The public constructor forwards here with TimeProvider.System, so only internal callers
    /// choose another clock.
    /// </summary>
    internal CyberPanelProvisioningProvider(
        IConfiguration configuration,
        ILogger<CyberPanelProvisioningProvider> logger,
        IPanelTransport transport,
        TimeProvider timeProvider)
        : base(pluginId: PluginId, configuration: configuration, logger: logger)
    {
        _transport = transport;
        _timeProvider = timeProvider;

        // Only creation, termination and the connection test are given the logger.
        _creation = new CyberPanelAccountCreation(logger);
        _termination = new CyberPanelAccountTermination(logger);
        _packageChange = new CyberPanelPackageChange();
        _passwordChange = new CyberPanelPasswordChange();
        _suspension = new CyberPanelWebsiteSuspension();
        _connectionTest = new CyberPanelConnectionTest(logger);
        _loginDetails = new CyberPanelLoginDetails();
        _packageListing = new CyberPanelPackageListing();
    }

    /// <inheritdoc />
    public async Task<PanelCreateResult> CreateAccountAsync(PanelCreateAccountContext context,
        CancellationToken ct)
    {
        // Checks run in a fixed order (reseller level, username, password, domain, package name)
        // and the first failure wins, so a reseller request with a bad username is refused as
        // DestinationRejected, not InvalidUsername.
        var inputRefusal = CyberPanelAccountCreation.InputRefusal(context);
        if (inputRefusal.HasValue)
        {
            Logger.LogWarning(
                "CyberPanel create for service {ServiceId} was refused before any request ({Reason}).",
                context.Service.ServiceId,
                inputRefusal.Value);
            return PanelCreateResult.Refused(inputRefusal.Value);
        }

        // The e-mail comes from the client record rather than the order, so it is checked here,
        // and a failure maps to DestinationRejected because there is no dedicated reason for it.
        var email = context.Client.Email;
        if (!CyberPanelEmails.IsValid(email: email))
        {
            Logger.LogWarning(
                "CyberPanel create for service {ServiceId} was refused before any request: no usable e-mail address.",
                context.Service.ServiceId);
            return PanelCreateResult.Refused(PanelRefusalReason.DestinationRejected);
        }

        // Assigned before the try, so a null client still reaches the finally, where the
        // null-conditional Dispose skips it.
        var api = ApiFor(server: context.Server);
        try
        {
            // With no connector there is nothing to talk to, so the order is refused.
            if (api is null)
            {
                return PanelCreateResult.Refused(PanelRefusalReason.DestinationRejected);
            }

            // Awaited inside the try so the client stays alive until the whole create, including
            // its read-back after a refusal, has finished; returning the task unawaited would
            // dispose it mid-request.
            return await _creation.RunAsync(api: api, context: context, email: email, ct: ct);
        }
        finally
        {
            api?.Dispose();
        }
    }

    /// <inheritdoc />
    public Task<PanelActionResult> SuspendAccountAsync(PanelSuspendContext context, CancellationToken ct)
    {
        // Suspend and unsuspend share one path and differ only in the flag passed on.
        return SetSuspendedAsync(server: context.Server, service: context.Service, suspended: true, ct: ct);
    }

    /// <inheritdoc />
    public Task<PanelActionResult> UnsuspendAccountAsync(PanelAccountContext context, CancellationToken ct)
    {
        return SetSuspendedAsync(server: context.Server, service: context.Service, suspended: false, ct: ct);
    }

    /// <inheritdoc />
    public async Task<PanelActionResult> TerminateAccountAsync(PanelTerminateContext context, CancellationToken ct)
    {
        // Unlike the other account methods, an unparseable reference here yields AlreadyDone, not
        // NotFound, so a service that never got a reference can still be terminated.
        var reference = CyberPanelAccountRef.TryParse(text: context.Service.ProvisioningRef);
        if (reference is null)
        {
            return PanelActionResult.AlreadyDone();
        }

        var api = ApiFor(server: context.Server);
        try
        {
            // The termination helper reads the account, refuses an administrator, deletes the
            // website before the user, and trusts a refusal only if a fresh lookup still finds
            // what it tried to remove.
            return api is null
                ? PanelActionResult.Refused(PanelRefusalReason.DestinationRejected)
                : await _termination.RunAsync(api: api, reference: reference, service: context.Service, ct: ct);
        }
        finally
        {
            api?.Dispose();
        }
    }

    /// <inheritdoc />
    public async Task<PanelActionResult> ChangePackageAsync(PanelChangePackageContext context, CancellationToken ct)
    {
        // No reference means the account cannot be located on the panel, so no client is built.
        var reference = CyberPanelAccountRef.TryParse(text: context.Service.ProvisioningRef);
        if (reference is null)
        {
            return PanelActionResult.NotFound();
        }

        // The package name is only checked for being sendable here; whether the package exists on
        // the panel is left to the operation.
        var package = context.Package.Name;
        if (!CyberPanelInputRules.IsSendable(value: package))
        {
            return PanelActionResult.Refused(PanelRefusalReason.PackageNotFound);
        }

        var api = ApiFor(server: context.Server);
        try
        {
            return api is null
                ? PanelActionResult.Refused(PanelRefusalReason.DestinationRejected)
                : await _packageChange.RunAsync(api: api, reference: reference, package: package, ct: ct);
        }
        finally
        {
            api?.Dispose();
        }
    }

    /// <inheritdoc />
    public async Task<PanelActionResult> ChangePasswordAsync(PanelChangePasswordContext context, CancellationToken ct)
    {
        var reference = CyberPanelAccountRef.TryParse(text: context.Service.ProvisioningRef);
        if (reference is null)
        {
            return PanelActionResult.NotFound();
        }

        // Only sendability is checked, so any password that passes CyberPanelInputRules is sent on
        // and the panel decides its strength.
        if (!CyberPanelInputRules.IsSendable(value: context.NewPassword))
        {
            return PanelActionResult.Refused(PanelRefusalReason.WeakPassword);
        }

        var api = ApiFor(server: context.Server);
        try
        {
            return api is null
                ? PanelActionResult.Refused(PanelRefusalReason.DestinationRejected)
                : await _passwordChange.RunAsync(api: api, reference: reference, password: context.NewPassword, ct: ct);
        }
        finally
        {
            api?.Dispose();
        }
    }

    /// <inheritdoc />
    public Task<PanelSsoResult> CreateSsoLinkAsync(PanelSsoContext context, CancellationToken ct)
    {
        // CyberPanel has no documented single sign-on, and one is never guessed at.
        return Task.FromResult(PanelSsoResult.NotSupported());
    }

    /// <inheritdoc />
    public async Task<ValueResult<PanelLoginDetails, PanelRefusalReason>> GetLoginDetailsAsync(
        PanelAccountContext context,
        CancellationToken ct)
    {
        // Login details need an existing account, so a missing reference returns NotFound before
        // any client is built.
        var reference = CyberPanelAccountRef.TryParse(text: context.Service.ProvisioningRef);
        if (reference is null)
        {
            return ValueResult<PanelLoginDetails, PanelRefusalReason>.NotFound();
        }

        var api = ApiFor(server: context.Server);
        try
        {
            // The server connection is passed along as well as the client and the reference.
            return api is null
                ? ValueResult<PanelLoginDetails, PanelRefusalReason>.Refused(PanelRefusalReason.DestinationRejected)
                : await _loginDetails.RunAsync(api: api, server: context.Server, reference: reference, ct: ct);
        }
        finally
        {
            api?.Dispose();
        }
    }

    /// <inheritdoc />
    public async Task<ValueResult<IReadOnlyList<PanelPackageDetails>, PanelRefusalReason>> ListPackagesAsync(
        PanelListPackagesContext context,
        CancellationToken ct)
    {
        // Listing packages needs no reference, only a server to build a client for.
        var api = ApiFor(server: context.Server);
        try
        {
            return api is null
                ? ValueResult<IReadOnlyList<PanelPackageDetails>, PanelRefusalReason>.Refused(
                    PanelRefusalReason.DestinationRejected)
                : await _packageListing.RunAsync(api: api, ct: ct);
        }
        finally
        {
            api?.Dispose();
        }
    }

    /// <inheritdoc />
    public Task<PanelUsageResult> GetUsageAsync(PanelAccountContext context, CancellationToken ct)
    {
        // No usage figures are read from CyberPanel, so none are reported.
        return Task.FromResult(PanelUsageResult.NotSupported());
    }

    /// <inheritdoc />
    public async Task<PanelConnectionTestResult> TestConnectionAsync(PanelTestConnectionContext context,
        CancellationToken ct)
    {
        var api = ApiFor(server: context.Server);
        try
        {
            // A missing endpoint is reported as ServerUnreachable, the outcome the connection test
            // uses, rather than as a refusal.
            return api is null
                ? PanelConnectionTestResult.Failed(outcome: PanelConnectionOutcome.ServerUnreachable)
                : await _connectionTest.RunAsync(api: api, serverId: context.Server.ServerId, ct: ct);
        }
        finally
        {
            api?.Dispose();
        }
    }

    /// <inheritdoc />
    public Task<PanelAccountListResult> ListAccountsAsync(PanelListAccountsContext context, CancellationToken ct)
    {
        // Reading every account, then the ownership of each, is too heavy to run for the whole server.
        return Task.FromResult(PanelAccountListResult.NotSupported());
    }

    /// <summary>
    /// Returns null when CyberPanelEndpoint.TryCreate cannot build an endpoint from the connection;
    /// otherwise the caller owns the new client and must dispose it.
    /// </summary>
    private CyberPanelApiClient? ApiFor(PanelServerConnection server)
    {
        var endpoint = CyberPanelEndpoint.TryCreate(server: server);
        // Each client gets its own HTTP client from the transport and its own PluginHttp, so
        // nothing is shared between calls through the client.
        return endpoint is null
            ? null
            : new CyberPanelApiClient(
                http: _transport.CreateClient(server: server),
                endpoint: endpoint,
                pluginHttp: new PluginHttp(timeProvider: _timeProvider),
                logger: Logger);
    }

    /// <summary>
    /// Shared body of suspend and unsuspend; the flag is handed to the suspension operation
    /// unchanged.
    /// </summary>
    private async Task<PanelActionResult> SetSuspendedAsync(PanelServerConnection server, PanelService service,
        bool suspended, CancellationToken ct)
    {
        var reference = CyberPanelAccountRef.TryParse(text: service.ProvisioningRef);
        // Without a parseable reference the account cannot be found, so NotFound is returned
        // before any client is built.
        if (reference is null)
        {
            return PanelActionResult.NotFound();
        }

        var api = ApiFor(server: server);
        try
        {
            // Follows the same pattern as the other methods: refuse as DestinationRejected with no
            // client, otherwise await the operation before the finally disposes the client.
            return api is null
                ? PanelActionResult.Refused(PanelRefusalReason.DestinationRejected)
                : await _suspension.RunAsync(api: api, reference: reference, suspended: suspended, ct: ct);
        }
        finally
        {
            api?.Dispose();
        }
    }
}
