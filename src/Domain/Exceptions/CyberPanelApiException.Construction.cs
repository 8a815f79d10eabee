using Renrelia.Hostpanel.Plugins.CyberPanel.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CyberPanel.Domain.Exceptions;

internal sealed partial class CyberPanelApiException
{
    /// <summary>
    /// The message names the command, the kind and the HTTP status, and says the problem in the
    /// caller's words, which never hold a saved value.
    /// </summary>
    public CyberPanelApiException(string command, CyberPanelFailureKind kind, int? httpStatus, string problem)
        : base($"CyberPanel {command} failed ({kind}, HTTP {httpStatus?.ToString() ?? "none"}): {problem}.")
    {
        Kind = kind;
    }
}
