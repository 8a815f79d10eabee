// Stands in for the host's SDK, which no registry serves.
namespace Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>
/// Makes a panel's address from its server row.
/// </summary>
public static class PanelServerAddress
{
    /// <summary>
    /// The scheme, host and port of the panel, the port being the one passed where the row gives none.
    /// Throws ArgumentException where the row gives no host.
    /// </summary>
    public static Uri BaseUri(PanelServerConnection server, int defaultPort)
    {
        if (Uri.CheckHostName(server.Hostname) == UriHostNameType.Unknown)
        {
            throw new ArgumentException("The server row gives no host.", nameof(server));
        }

        return new UriBuilder(server.UseHttps ? Uri.UriSchemeHttps : Uri.UriSchemeHttp, server.Hostname,
            server.Port ?? defaultPort).Uri;
    }
}
