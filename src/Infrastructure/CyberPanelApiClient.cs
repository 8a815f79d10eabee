/*
 * Implements the panel API client: each operation builds a CyberPanelCall, sends it through one
 * shared CyberPanelChannel and reads the reply. The call names the command, the reply field
 * holding its status, the form arguments and the caller's own values. Commands run through
 * CommandAsync and ExecuteAsync, which turn the status number into accepted, running or refused.
 * Refusals go to Reject, which first lets ThrowIfCredentialsRejected throw and then classifies the
 * panel's error message. Replies that cannot be read raise CyberPanelApiException. The client
 * creates the channel itself and releases it in Dispose.
 */
using Renrelia.Hostpanel.Plugins.CyberPanel.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CyberPanel.Domain;
using Renrelia.Hostpanel.Plugins.CyberPanel.Domain.Enums;
using Renrelia.Hostpanel.Plugins.CyberPanel.Domain.Exceptions;
using Renrelia.Hostpanel.Plugins.CyberPanel.Infrastructure.Configuration;
using Renrelia.Hostpanel.Plugins.CyberPanel.Infrastructure.Dtos;
using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Http;
using Microsoft.Extensions.Logging;

namespace Renrelia.Hostpanel.Plugins.CyberPanel.Infrastructure;

/// <summary>
/// The HttpClient, plugin HTTP helper and logger are handed to the channel. The client also keeps
/// the endpoint for ControlPanelUrl and the logger for its own warnings.
/// </summary>
internal sealed class CyberPanelApiClient(
    HttpClient http, CyberPanelEndpoint endpoint, PluginHttp pluginHttp, ILogger logger) : ICyberPanelApi, IDisposable
{
    private readonly CyberPanelEndpoint _endpoint = endpoint;
    /// <summary>
    /// Created here and disposed only by Dispose, so the channel lives exactly as long as this
    /// client.
    /// </summary>
    private readonly CyberPanelChannel _channel = new(http, endpoint, pluginHttp, logger);
    private readonly ILogger _logger = logger;

    public string ControlPanelUrl => _endpoint.BaseAddress.ToString();

    public void Dispose() => _channel.Dispose();

    public async Task VerifyConnectionAsync(CancellationToken ct)
    {
        var call = new CyberPanelCall(
            "verifyConn", "verifyConn", Array.Empty<KeyValuePair<string, string>>(), Array.Empty<string>());
        var reply = await _channel.SendAsync(call, ct).ConfigureAwait(false);
        // A reply without a numeric verifyConn field is malformed. Any number other than Done
        // counts as rejected credentials, without looking at an error message.
        var result = reply.Number("verifyConn")
            ?? throw new CyberPanelApiException(
                   call.Command, CyberPanelFailureKind.MalformedAnswer, reply.HttpStatus,
                   "the answer is not the connection test's");
        if (result != CyberPanelFields.Done)
            throw CyberPanelApiException.CredentialsRejected(call.Command, reply.HttpStatus);
    }

    public async Task<string?> ReadVersionAsync(CancellationToken ct)
    {
        var call = new CyberPanelCall(
            "cyberPanelVersion", "getVersion", Array.Empty<KeyValuePair<string, string>>(), Array.Empty<string>(),
            UserField: "username", PasswordField: "password");
        var reply = await _channel.SendAsync(call, ct).ConfigureAwait(false);
        // On a failed status, credential text still throws. Any other failure yields null instead
        // of an exception.
        if (reply.Number(call.StatusField) != CyberPanelFields.Done)
        {
            ThrowIfCredentialsRejected(call, reply);

            return null;
        }

        return CyberPanelVersions.Format(reply.Field("currentVersion"), reply.Field("build"));
    }

    public async Task<CyberPanelResult<IReadOnlyList<CyberPanelWebsite>>> ListWebsitesAsync(CancellationToken ct)
    {
        var call = new CyberPanelCall(
            "fetchAccountsFromRemoteServer", "fetchStatus", Array.Empty<KeyValuePair<string, string>>(),
            Array.Empty<string>(), UserField: "username", PasswordField: "password");
        var result = await ExecuteAsync(call, ct).ConfigureAwait(false);
        // ReportsRunningJob is false for this call, so ExecuteAsync never returns Running and only
        // Refused needs checking.
        if (result.Outcome == CyberPanelOutcome.Refused)
            return CyberPanelResult<IReadOnlyList<CyberPanelWebsite>>.Refuse(result.Refusal);

        var reply = result.Value;
        var status = reply.HttpStatus;
        // A missing data field fails the whole call, and so does a single entry with an empty
        // domain: no partial list is returned.
        var data = reply.Field("data") ?? throw Malformed(call, status, "the answer holds no website list");
        var websites = new List<CyberPanelWebsite>();
        foreach (var wire in CyberPanelReplyReader.ReadWebsites(call.Command, status, data))
        {
            if (string.IsNullOrEmpty(wire.Website))
                throw Malformed(call, status, "a website of the list has no domain");

            websites.Add(new CyberPanelWebsite(wire.Website, wire.Package));
        }

        return CyberPanelResult<IReadOnlyList<CyberPanelWebsite>>.Ok(websites);
    }

    public async Task<CyberPanelResult<IReadOnlyList<string>>> ListPackagesAsync(CancellationToken ct)
    {
        var call = new CyberPanelCall(
            "listPackage", "status", Array.Empty<KeyValuePair<string, string>>(), Array.Empty<string>());
        var reply = await _channel.SendAsync(call, ct).ConfigureAwait(false);

        // The status field is not consulted here: whether Names is present alone decides the
        // outcome. On the refusal path, Reject can still throw.
        return reply.Names is not null
            ? CyberPanelResult<IReadOnlyList<string>>.Ok(reply.Names)
            : CyberPanelResult<IReadOnlyList<string>>.Refuse(Reject(call, reply));
    }

    public async Task<CyberPanelUser?> FindUserAsync(string username, CancellationToken ct)
    {
        var call = new CyberPanelCall(
            "getUserInfo", "status", [Pair("username", username)], [username]);
        var reply = await _channel.SendAsync(call, ct).ConfigureAwait(false);
        // Only an adminStatus of exactly 1 marks an administrator. For example, 0 gives
        // CyberPanelUser(false), and a missing field throws as malformed.
        if (reply.Number("status") == CyberPanelFields.Done)
        {
            var administrator = reply.Number("adminStatus")
                ?? throw Malformed(call, reply.HttpStatus, "the answer does not say what the user is");

            return new CyberPanelUser(administrator == 1);
        }

        // Credentials are checked before the not-found text, so a credential refusal is never read
        // as a missing user.
        ThrowIfCredentialsRejected(call, reply);
        // Only this exact panel message, ignoring case, means the user does not exist. Any other
        // failure text falls through to the exception below.
        if (string.Equals(reply.Field("error_message"), "User does not exists.", StringComparison.OrdinalIgnoreCase))
            return null;

        throw new CyberPanelApiException(
            call.Command, CyberPanelFailureKind.UnrecognisedRefusal, reply.HttpStatus,
            "the panel answered neither a user nor that none exists");
    }

    /// <summary>
    /// The last list holds the caller-supplied values. It reaches CyberPanelRefusals together with
    /// the error message whenever a refusal is classified.
    /// </summary>
    public Task<CyberPanelResult> CreateWebsiteAsync(CyberPanelNewSite site, CancellationToken ct) =>
        CommandAsync(new CyberPanelCall(
            "createWebsite", "createWebSiteStatus",
            [
                Pair("domainName", site.Domain), Pair("ownerEmail", site.Email),
                Pair("packageName", site.PackageName), Pair("websiteOwner", site.Username),
                Pair("ownerPassword", site.Password),
            ],
            [site.Username, site.Email, site.Password, site.Domain, site.PackageName]), ct);

    /// <summary>
    /// The panel's state argument takes the literal "Suspend" or "Un-Suspend".
    /// </summary>
    public Task<CyberPanelResult> SetWebsiteSuspendedAsync(string domain, bool suspended, CancellationToken ct) =>
        CommandAsync(new CyberPanelCall(
            "submitWebsiteStatus", "websiteStatus",
            [Pair("websiteName", domain), Pair("state", suspended ? "Suspend" : "Un-Suspend")],
            [domain]), ct);

    /// <summary>
    /// This is the only call that sets ReportsRunningJob, so a Pending status here yields Run
    /// rather than a refusal.
    /// </summary>
    public Task<CyberPanelResult> DeleteWebsiteAsync(string domain, CancellationToken ct) =>
        CommandAsync(new CyberPanelCall(
            "deleteWebsite", "websiteDeleteStatus", [Pair("domainName", domain)], [domain],
            ReportsRunningJob: true), ct);

    public Task<CyberPanelResult> DeleteUserAsync(string username, CancellationToken ct) =>
        CommandAsync(new CyberPanelCall(
            "submitUserDeletion", "deleteStatus", [Pair("accountUsername", username)], [username]), ct);

    public Task<CyberPanelResult> ChangePackageAsync(string domain, string packageName, CancellationToken ct) =>
        CommandAsync(new CyberPanelCall(
            "changePackageAPI", "changePackage", [Pair("websiteName", domain), Pair("packageName", packageName)],
            [domain, packageName]), ct);

    public Task<CyberPanelResult> ChangePasswordAsync(string username, string password, CancellationToken ct) =>
        CommandAsync(new CyberPanelCall(
            "changeUserPassAPI", "changeStatus", [Pair("websiteOwner", username), Pair("ownerPassword", password)],
            [username, password]), ct);

    private static KeyValuePair<string, string> Pair(string name, string value) => new(name, value);

    private static CyberPanelApiException Malformed(CyberPanelCall call, int status, string problem) =>
        new(call.Command, CyberPanelFailureKind.MalformedAnswer, status, problem);

    /// <summary>
    /// The reply carried by an Ok result is dropped, because commands report only accepted, running
    /// or refused.
    /// </summary>
    private async Task<CyberPanelResult> CommandAsync(CyberPanelCall call, CancellationToken ct)
    {
        var result = await ExecuteAsync(call, ct).ConfigureAwait(false);
        if (result.Outcome == CyberPanelOutcome.Running) return CyberPanelResult.Run();

        return result.Outcome == CyberPanelOutcome.Refused
            ? CyberPanelResult.Refuse(result.Refusal)
            : CyberPanelResult.Accept();
    }

    /// <summary>
    /// Trace: a status equal to Done gives Ok(reply). Pending on a call with ReportsRunningJob
    /// gives Run. Pending on any other call reaches Reject, which throws StillRunning. Any other
    /// number, or a missing status field, reaches Reject for classification.
    /// </summary>
    private async Task<CyberPanelResult<CyberPanelReplyWire>> ExecuteAsync(CyberPanelCall call, CancellationToken ct)
    {
        var reply = await _channel.SendAsync(call, ct).ConfigureAwait(false);
        var success = reply.Number(call.StatusField);
        if (success == CyberPanelFields.Done)
            return CyberPanelResult<CyberPanelReplyWire>.Ok(reply);

        if (call.ReportsRunningJob && success == CyberPanelFields.Pending)
            return CyberPanelResult<CyberPanelReplyWire>.Run();

        return CyberPanelResult<CyberPanelReplyWire>.Refuse(Reject(call, reply));
    }

    /// <summary>
    /// The order matters: a credential failure throws first, then a Pending status, and only then
    /// is the message classified. An unrecognised message throws, so this returns only reasons it
    /// can name, and each one is logged as a warning.
    /// </summary>
    private PanelRefusalReason Reject(CyberPanelCall call, CyberPanelReplyWire reply)
    {
        ThrowIfCredentialsRejected(call, reply);
        if (reply.Number(call.StatusField) == CyberPanelFields.Pending)
            throw new CyberPanelApiException(
                call.Command, CyberPanelFailureKind.StillRunning, reply.HttpStatus,
                "the panel is still working on the command");

        if (CyberPanelRefusals.Classify(reply.Field("error_message"), call.CallerInputs) is not { } reason)
            throw new CyberPanelApiException(
                call.Command, CyberPanelFailureKind.UnrecognisedRefusal, reply.HttpStatus,
                "the panel refused for a reason the plugin does not recognise");

        _logger.LogWarning("CyberPanel {Command} was refused ({Reason}).", call.Command, reason);

        return reason;
    }

    /// <summary>
    /// Shared by Reject and by the version and user lookups, which check credentials before
    /// deciding between null and an exception.
    /// </summary>
    private void ThrowIfCredentialsRejected(CyberPanelCall call, CyberPanelReplyWire reply)
    {
        if (!CyberPanelRefusals.IsCredentialRejection(reply.Field("error_message"), call.CallerInputs))
            return;

        _logger.LogWarning("CyberPanel {Command} did not accept the credentials (HTTP {Status}).", call.Command, reply.HttpStatus);

        throw CyberPanelApiException.CredentialsRejected(call.Command, reply.HttpStatus);
    }
}
