// Stands in for the host's SDK, which no registry serves.
namespace Hostpanel.Sdk.Plugins.Http;

/// <summary>
/// Which way an exchange with a panel went wrong.
/// </summary>
public enum PluginHttpFault
{
    Transport,
    Timeout,
    ResponseTooLarge,
    FinalHostMismatch,
}
