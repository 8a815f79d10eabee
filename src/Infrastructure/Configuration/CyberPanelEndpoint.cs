namespace Renrelia.Hostpanel.Plugins.CyberPanel.Infrastructure.Configuration;

using Domain;
using global::Hostpanel.Sdk.Plugins.Provisioning;

/// <summary>
///     How to reach one CyberPanel and what it is reached with, read from the stored server row. The sign-in
///     is not a header: it is a pair of form fields in the POST body, which this carries for the commands
///     to forward.
/// </summary>
internal sealed class CyberPanelEndpoint
{
  private readonly string _username;
  /// <summary>
  /// The secret leaves this class only through Credentials and is masked in ToString.
  /// </summary>
  private readonly string _secret;

  private CyberPanelEndpoint(Uri baseAddress, string username, string secret)
  {
    BaseAddress = baseAddress;
    _username = username;
    _secret = secret;
  }

  /// <summary>The address the commands are sent to.</summary>
  public Uri BaseAddress { get; }

  /// <summary>
  ///     Reads the endpoint the server row names, or nothing when there is nowhere to send a request or the
  ///     access pair is not sendable.
  /// </summary>
  public static CyberPanelEndpoint? TryCreate(PanelServerConnection server)
  {
    // Both halves are checked before the address, so a row with an unsendable username or token
    // gives null whatever its address.
    if (!CyberPanelInputRules.IsSendable(server.Username) || !CyberPanelInputRules.IsSendable(server.ApiToken))
      return null;

    Uri baseAddress;
    try
    {
      // An ArgumentException from building the address turns into null, so a bad row yields no
      // endpoint instead of throwing.
      baseAddress = PanelServerAddress.BaseUri(server, 8090);
    }
    catch (ArgumentException)
    {
      return null;
    }

    return new CyberPanelEndpoint(baseAddress, server.Username, server.ApiToken);
  }

  /// <summary>The command joined onto the api folder.</summary>
  public Uri CommandUri(string command) =>
    new UriBuilder(BaseAddress) { Path = "api/" + command }.Uri;

  /// <summary>The access pair under the panel's own field names, user first.</summary>
  public IEnumerable<KeyValuePair<string, string>> Credentials(string userField, string passwordField)
  {
    // User first, then password. BuildRequest lets a command argument with either name override
    // these.
    yield return new KeyValuePair<string, string>(userField, _username);
    yield return new KeyValuePair<string, string>(passwordField, _secret);
  }

  /// <summary>
  /// The username is printed as is, and the secret is always masked.
  /// </summary>
  public override string ToString() =>
    $"CyberPanelEndpoint {{ BaseAddress = {BaseAddress}, Username = {_username}, Secret = *** }}";
}
