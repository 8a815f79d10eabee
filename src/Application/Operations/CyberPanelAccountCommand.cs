using Hostpanel.Sdk.Plugins.Provisioning;
using Renrelia.Hostpanel.Plugins.CyberPanel.Application.Interfaces;
using Renrelia.Hostpanel.Plugins.CyberPanel.Domain;
using Renrelia.Hostpanel.Plugins.CyberPanel.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CyberPanel.Application.Operations;

/// <summary>
/// What every order on an existing account shares: the read that comes before its command, and the
/// result its command's answer gives.
/// </summary>
internal static class CyberPanelAccountCommand
{
    /// <summary>
    /// The account where it may be acted on; otherwise no account, and the result that ends the order:
    /// the refusal of the read, or the answer of Unfit.
    /// </summary>
    public static async Task<(CyberPanelAccountState? Account, PanelActionResult? Stop)> ReadFitAsync(
        ICyberPanelApi api,
        CyberPanelAccountRef reference,
        CancellationToken ct)
    {
        var existing = await CyberPanelAccountReader.ReadAsync(api: api, reference: reference, ct: ct);
        if (existing.Outcome == CyberPanelOutcome.Refused)
        {
            return (null, PanelActionResult.Refused(existing.Refusal));
        }

        // An administrator, or an account without its website, is turned away before any command.
        var unfit = CyberPanelAccountReader.Unfit(account: existing.Value);
        return unfit is null ? (existing.Value, null) : (null, unfit);
    }

    /// <summary>
    /// The order's result from the panel's answer: accepted is done, running is pending, and a refusal
    /// keeps the panel's reason.
    /// </summary>
    public static PanelActionResult Result(CyberPanelResult answer)
    {
        return answer.Outcome switch
        {
            CyberPanelOutcome.Accepted => PanelActionResult.Done(),
            CyberPanelOutcome.Running => PanelActionResult.Pending(),
            _ => PanelActionResult.Refused(answer.Refusal),
        };
    }
}
