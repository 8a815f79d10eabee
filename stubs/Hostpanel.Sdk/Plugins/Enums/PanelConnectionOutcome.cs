// Stands in for the host's SDK, which no registry serves.
namespace Hostpanel.Sdk.Plugins.Enums;

/// <summary>
/// How a connection test ended.
/// </summary>
public enum PanelConnectionOutcome
{
    Connected,
    CredentialsRejected,
    ServerUnreachable,
    UnexpectedResponse,
}
