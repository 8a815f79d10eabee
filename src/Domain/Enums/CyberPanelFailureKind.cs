namespace Renrelia.Hostpanel.Plugins.CyberPanel.Domain.Enums;

/// <summary>
/// The way an exchange with the panel went wrong, where no refusal reason could be read from it.
/// </summary>
internal enum CyberPanelFailureKind
{
    CredentialsRejected,
    AccessDenied,
    UnexpectedStatus,
    UnexpectedHost,
    ResponseTooLarge,
    TransportFailed,
    TimedOut,
    MalformedAnswer,
    UnrecognisedRefusal,
    StillRunning,
}
