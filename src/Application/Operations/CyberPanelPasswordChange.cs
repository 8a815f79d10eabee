using Hostpanel.Sdk.Plugins.Provisioning;
using Renrelia.Hostpanel.Plugins.CyberPanel.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CyberPanel.Domain;

namespace Renrelia.Hostpanel.Plugins.CyberPanel.Application.Operations;

/// <summary>
/// Changes the password a hosting account's user signs in with.
/// </summary>
internal sealed class CyberPanelPasswordChange
{
    /// <summary>
    /// Runs the change within the request's cancellation.
    /// </summary>
    public async Task<PanelActionResult> RunAsync(ICyberPanelApi api, CyberPanelAccountRef reference,
        string password, CancellationToken ct)
    {
        var (account, stop) = await CyberPanelAccountCommand.ReadFitAsync(api: api, reference: reference, ct: ct);
        if (account is null)
        {
            return stop!;
        }

        var answer = await api.ChangePasswordAsync(username: reference.Username, password: password, ct: ct);
        return CyberPanelAccountCommand.Result(answer: answer);
    }
}
