namespace Renrelia.Hostpanel.Plugins.CyberPanel.Domain;

/// <summary>
/// A panel user, as far as the plugin needs to know it: only whether it is
/// an administrator.
/// </summary>
internal sealed record CyberPanelUser(bool IsAdministrator);
