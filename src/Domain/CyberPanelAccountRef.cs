namespace Renrelia.Hostpanel.Plugins.CyberPanel.Domain;

/// <summary>
///     One account found on a panel: its CyberPanel username and its primary domain.
/// </summary>
internal sealed record CyberPanelAccountRef(string Username, string Domain)
{
  private const char Separator = '@';

  /// <summary>The identifier stored on the service row: username and domain joined by the separator.</summary>
  public string Text => $"{Username}{Separator}{Domain}";

  /// <summary>
  ///     Reads a reference back, or nothing when the separator is missing or either half is not acceptable.
  /// </summary>
  public static CyberPanelAccountRef? TryParse(string? text)
  {
    if (text is null)
      return null;

    int separator = text.IndexOf(Separator);
    if (separator < 0)
      return null;

    string username = text[..separator];
    string domain = text[(separator + 1)..];
    // Only a pair that passes both checks comes back, so Text of a parsed reference rebuilds the
    // same string.
    if (!CyberPanelUsernames.IsValid(username) || !CyberPanelDomains.IsValid(domain))
      return null;

    return new CyberPanelAccountRef(username, domain);
  }
}
