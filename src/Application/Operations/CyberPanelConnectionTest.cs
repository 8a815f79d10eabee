using Hostpanel.Sdk.Plugins.Enums;
using Hostpanel.Sdk.Plugins.Provisioning;
using Renrelia.Hostpanel.Plugins.CyberPanel.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CyberPanel.Domain.Enums;
using Renrelia.Hostpanel.Plugins.CyberPanel.Domain.Exceptions;
using Microsoft.Extensions.Logging;

namespace Renrelia.Hostpanel.Plugins.CyberPanel.Application.Operations;

/// <summary>
/// Tests that the panel can be reached with the saved credentials, and reads its version.
/// </summary>
internal sealed class CyberPanelConnectionTest
{
    private readonly ILogger _logger;

    public CyberPanelConnectionTest(ILogger logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Runs the test within the request's cancellation. A failed exchange is reported, not thrown.
    /// </summary>
    public async Task<PanelConnectionTestResult> RunAsync(ICyberPanelApi api, string serverId, CancellationToken ct)
    {
        try
        {
            await api.VerifyConnectionAsync(ct: ct);
            return PanelConnectionTestResult.Connected(panelVersion: await api.ReadVersionAsync(ct: ct));
        }
        catch (CyberPanelApiException exception)
        {
            // Only the server and the kind are logged, never the secret.
            _logger.LogWarning(
                "CyberPanel connection test of server {ServerId} failed ({Kind}).",
                serverId,
                exception.Kind);
            return PanelConnectionTestResult.Failed(outcome: exception.Kind switch
            {
                CyberPanelFailureKind.CredentialsRejected => PanelConnectionOutcome.CredentialsRejected,
                CyberPanelFailureKind.TransportFailed or CyberPanelFailureKind.TimedOut =>
                    PanelConnectionOutcome.ServerUnreachable,
                _ => PanelConnectionOutcome.UnexpectedResponse,
            });
        }
    }
}
