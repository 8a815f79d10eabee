// Stands in for the host's SDK, which no registry serves.
namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>
/// Hands a plug-in the HTTP client that one call to a panel uses.
/// </summary>
public interface IPanelTransport
{
    HttpClient CreateClient(PanelServerConnection server);
}
