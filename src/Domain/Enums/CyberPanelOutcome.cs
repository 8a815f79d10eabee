namespace Renrelia.Hostpanel.Plugins.CyberPanel.Domain.Enums;

/// <summary>
/// How the panel answered an action: accepted, refused, or still running.
/// </summary>
internal enum CyberPanelOutcome
{
    Accepted,
    Refused,
    Running,
}
