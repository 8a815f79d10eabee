using Renrelia.Hostpanel.Plugins.CyberPanel.Domain.Enums;

namespace Renrelia.Hostpanel.Plugins.CyberPanel.Domain.Exceptions;

/// <summary>
/// An exchange with the panel that went wrong, with the kind of failure.
/// </summary>
internal sealed partial class CyberPanelApiException : Exception
{
    public CyberPanelFailureKind Kind { get; }

    /// <summary>
    /// The message holds no saved value, only that the credentials were refused.
    /// </summary>
    public static CyberPanelApiException CredentialsRejected(string command, int httpStatus)
        => new(command, CyberPanelFailureKind.CredentialsRejected, httpStatus, "the panel did not accept the saved credentials");
}
