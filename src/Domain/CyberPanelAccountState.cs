namespace Renrelia.Hostpanel.Plugins.CyberPanel.Domain;

/// <summary>
///     What one login showed about its own account: its user, and the website it runs, when there is one.
/// </summary>
internal sealed record CyberPanelAccountState(
  CyberPanelUser? User,
  CyberPanelWebsite? Website)
{
  /// <summary>The login reads as an administrator, so it may administer a whole panel.</summary>
  public bool IsAdministrator => User is { IsAdministrator: true };

  /// <summary>The login reads as one customer, with a website under it.</summary>
  public bool IsHosted => User is { IsAdministrator: false } && Website is not null;
}
