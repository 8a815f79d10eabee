namespace Renrelia.Hostpanel.Plugins.CyberPanel.Domain;

/// <summary>
/// A site the panel keeps, as the site listing reports it: its domain and
/// its package.
/// </summary>
internal sealed record CyberPanelWebsite(string Domain, string PackageName);
